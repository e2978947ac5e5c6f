/*
 * Kinds of shared content: image, video, or text.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum ShareFileType
    {
        Image,
        Video,
        Text
    }
}
