namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// VMComment run status.
    /// </summary>
    public enum VMCommentStatus
    {
        WritingReview,
        Normal
    }
}
