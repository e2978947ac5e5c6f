/*
 * Output resolutions ordered from 240p (0) to 2160p (7), with Original last at 8.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum Resolution
    {
        Resolution240p,
        Resolution360p,
        Resolution480p,
        Resolution540p,
        Resolution720p,
        Resolution1080p,
        Resolution1440p,
        Resolution2160p,
        Original
    }
}
