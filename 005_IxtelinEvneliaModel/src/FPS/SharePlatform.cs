/*
 * Share targets: Facebook (0, the default), YouTube, Twitter.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum SharePlatform
    {
        Facebook,
        Youtube,
        Twitter
    }
}
