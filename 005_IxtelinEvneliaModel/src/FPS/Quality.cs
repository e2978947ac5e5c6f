/*
 * Quality levels numbered from Standard (0) to UltraHigh (3).
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum Quality
    {
        Standard,
        High,
        VeryHigh,
        UltraHigh
    }
}
