namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Define states for ILatestView.
    /// </summary>
    public enum LatestViewStates
    {
        /// <summary>
        /// States not init.
        /// </summary>
        Init,

        /// <summary>
        /// Failed init.
        /// </summary>
        InitFailed,

        /// <summary>
        /// Loading.
        /// </summary>
        Loading,

        /// <summary>
        /// Loading completed.
        /// </summary>
        LoadingCompleted
    }
}
