/*
 * Contract for a view that reports its current state and can be switched to init, init-failed,
 * loading and loading-completed states.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
	public interface ILatestView
	{
		LatestViewStates ViewState { get; }

		void GoToInitState();

		void ShowInitFailedMessage(string message);

		void GoToLoadingState();

		void GoToLoadingCompletedState();
	}
}
