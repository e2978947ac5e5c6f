/*
 * Recording list filters: all items, videos only, or screenshots only.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum RecordingViewType
    {
        All,
        Video,
        Screenshot
    }
}
