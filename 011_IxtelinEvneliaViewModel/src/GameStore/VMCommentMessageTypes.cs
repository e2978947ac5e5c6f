/*
 * Enumerates eight comment message kinds: four for failed operations and four for checks on
 * submitting a review.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Comment message type.
    /// </summary>
    public enum VMCommentMessageTypes
    {
        SubmitReviewFailed,
        MarkUsefulFailed,
        MarkInappropriateFailed,
        LoadCommentFailed,
        ReviewNeedRating,
        ReviewNeedContent,
        TooOften,
        CharacterCountError,
    }
}
