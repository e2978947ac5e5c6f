/*
 * Enumerates resize directions: all, or one of four corners, numbered zero to four.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public enum ResizeDirection
    {
        All = 0,
        NorthEast = 1,
        NorthWest = 2,
        SouthEast = 3,
        SouthWest = 4,
    }
}
