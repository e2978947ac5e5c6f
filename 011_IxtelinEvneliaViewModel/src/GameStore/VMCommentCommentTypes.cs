namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Comment may be Review or Comment.
    /// </summary>
    public enum VMCommentCommentTypes
    {
        Review,
        Comment
    }
}
