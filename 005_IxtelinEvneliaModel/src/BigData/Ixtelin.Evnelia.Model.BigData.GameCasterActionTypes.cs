/*
 * The five GameCaster actions: recording, streaming and image capture.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameCasterActionTypes
	{
		StartRecording,
		StopRecording,
		StartStreaming,
		StopStreaming,
		CaptureImage
	}
}
