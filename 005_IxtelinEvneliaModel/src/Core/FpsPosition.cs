/*
 * Four corner positions, with LeftTop (0) as the default.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public enum FpsPosition
    {
        LeftTop,
        LeftBottom,
        RightTop,
        RightBottom
    }
}
