namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Comment loading stattuses.
    /// </summary>
    public enum VMCommentLoadStatuses
    {
        Loading,
        Successed,
        Failed,
        None
    }
}
