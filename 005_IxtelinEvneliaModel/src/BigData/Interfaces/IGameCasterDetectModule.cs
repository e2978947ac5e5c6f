/*
 * Declares a detect module for recording, streaming and image capture, each keyed by game name. It
 * also has seven setters, each taking its own GameCaster config type, and one call that records a
 * Simba plug-in or plug-out.
 */
using Ixtelin.Evnelia.Model.FPS;
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IGameCasterDetectModule : IDetectModule
	{
		void StartRecording(string gameName, string deviceName);

		void StopRecording(string gameName);

		void StartStreaming(string gameName, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist);

		void StopStreaming(string gameName);

		void CaptureImage(string gameName);

		void SetBasicConfig(GameCasterBasicConfig config);

		void SetStreamConfig(GameCasterStreamConfig config);

		void SetCaptureConfig(GameCasterCaptureConfig config);

		void SetDevicesConfig(GameCasterDevicesConfig config);

		void SetFPSConfig(GameCasterFPSConfig config);

		void SetShortcutKeyConfig(GameCasterShortcutKeyConfig config);

		void SetSimbaConfig(GameCasterSimbaConfig config);

		void RecordSimbaPlugEvent(SimbaPlugEventActionTypes actionType);
	}
}
