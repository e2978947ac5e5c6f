namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    /// <summary>
    /// Define states for GsSyncManager.
    /// </summary>
    public enum GsSyncManagerStates
    {
        None,

        /// <summary>
        /// Game library list is syncing.
        /// </summary>
        Syncing,

        /// <summary>
        /// Game library list is cancelling.
        /// </summary>
        Cancelling,

        /// <summary>
        /// Game library list is proceeding.
        /// </summary>
        Proceed
    }
}
