/*
 * Two enums for tips: alignment adds Center to the four sides, while position has only the four
 * sides.
 */
using System.Windows;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public enum TipAlignments
    {
        Left,
        Top,
        Right,
        Bottom,
        Center
    }
    public enum TipPositions
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
