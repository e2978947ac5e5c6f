namespace Ixtelin.Evnelia.ViewModel.Settings
{
    /// <summary>
    /// Define the required functions for IClientManagerView.
    /// </summary>
    public interface IClientManagerView
    {
        /// <summary>
        /// Goto initializing.
        /// </summary>
        void ViewStateGoToInitializing();

        /// <summary>
        /// Goto initilaized.
        /// </summary>
        void ViewStateGoToInitialized();
    }
}
