namespace Ixtelin.Evnelia.ViewModel.Games
{
    /// <summary>
    /// Define the required functions for AddGameView.
    /// </summary>
    public interface IAddGameView
    {
        /// <summary>
        /// Browse game.
        /// </summary>
        bool BrowseGame(out string path);
    }
}
