namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Define states for IGameStoreNavigationView.
    /// </summary>
    public enum GameStoreNavigationViewStates
    {
        NotInitialized,

        /// <summary>
        /// Initializing game library list.
        /// </summary>
        Initializing,

        /// <summary>
        /// Both initialized and normal.
        /// </summary>
        Normal,

        /// <summary>
        /// Something is wrong with game library list syncing.
        /// </summary>
        Error
    }

    /// <summary>
    /// Define API for VMGameStoreNavigation.
    /// </summary>
    public interface IGameStoreNavigationView
    {
        void StateToNotInitialized();

        void StateToInitializing();

        void StateToNormal();

        void StateToError(string message);
    }
}
