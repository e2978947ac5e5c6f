/*
 * Enumerates outcomes for an asynchronous bitmap: success, cancellation, or error.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public enum AsyncBitmapStatuses
    {
        Success,
        Cancel,
        Error
    }
}
