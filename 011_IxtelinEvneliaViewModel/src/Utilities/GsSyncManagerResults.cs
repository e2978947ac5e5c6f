namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    /// <summary>
    /// Define game library list sync results.
    /// </summary>
    public enum GsSyncManagerResults
    {
        None,

        /// <summary>
        /// Game library lis was synced.
        /// </summary>
        Succeed,

        /// <summary>
        /// Not enough space to save the latest game library list.
        /// </summary>
        NotEnoughSpace,

        /// <summary>
        /// Error.
        /// </summary>
        Error
    }
}
