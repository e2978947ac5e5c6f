/*
 * Start-streaming outcomes, including TokenExpired; Success is 0 and the default.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum StartStreamingResult
    {
        Success,
        Failure,
        Streaming,
        TokenExpired,
        NoEncoder
    }
}
