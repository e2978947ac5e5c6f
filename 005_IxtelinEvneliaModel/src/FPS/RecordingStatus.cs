/*
 * Recording state; Started (0) is the default.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum RecordingStatus
    {
        Started,
        Stopped
    }
}
