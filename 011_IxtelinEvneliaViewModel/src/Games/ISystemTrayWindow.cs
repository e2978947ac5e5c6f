using System.Windows.Threading;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    /// <summary>
    /// Define the required functions for ISystemTrayWindow.
    /// </summary>
    public interface ISystemTrayWindow
    {
        /// <summary>
        /// Dispatcher.
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// State to loading.
        /// </summary>
        void StateToLoading();

        /// <summary>
        /// State to loaded.
        /// </summary>
        void StateToLoaded();

        /// <summary>
        /// State to boosting.
        /// </summary>
        void StateToBoosting();

        /// <summary>
        /// State to boosted.
        /// </summary>
        void StateToBoosted();

        /// <summary>
        /// State to restoring.
        /// </summary>
        void StateToRestoring();

        /// <summary>
        /// State to restored.
        /// </summary>
        void StateToRestored();

        /// <summary>
        /// Refresh games view.
        /// </summary>
        void RefreshGamesView();

        /// <summary>
        /// Hide view.
        /// </summary>
        void ViewHide();
    }
}
