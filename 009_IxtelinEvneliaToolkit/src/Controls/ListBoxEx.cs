using System.Windows.Controls;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// The game-store list box; its views scroll its virtualizing panel themselves on mouse wheel.
    /// </summary>
    public class ListBoxEx : ListBox
    {
    }
}
