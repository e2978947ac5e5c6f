/*
 * Start-recording outcomes: Success (0, the default), Failure, Recording, NoEncoder.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum StartRecordingResult
    {
        Success,
        Failure,
        Recording,
        NoEncoder
    }
}
