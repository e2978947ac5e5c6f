/*
 * Video sizes: the game's own resolution (the default), then Medium, Small, Smallest.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public enum VideoResolution
    {
        GameResolution,
        Medium,
        Small,
        Smallest
    }
}
