/*
 * Declares lifecycle tracking: startup with a pro flag, and two quit paths.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IApplicationLifecycleDetectModule : IDetectModule
	{
		void Startup(bool isProVersion);

		void QuitViaMainUI();

		void QuitViaSystray();
	}
}
