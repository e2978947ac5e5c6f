/*
 * Declares a Placement attached property of type PlacementMode with no metadata, so nothing here
 * reacts to changes. The static get and set methods read and write it on any DependencyObject.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Evnelia.Toolkit.Attaches
{
    public class ComboBoxPopupHelper
    {
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.RegisterAttached("Placement", typeof(PlacementMode), typeof(ComboBoxPopupHelper));

        public static PlacementMode GetPlacement(DependencyObject obj)
        {
          return (PlacementMode)obj.GetValue(PlacementProperty);
        }

        public static void SetPlacement(DependencyObject obj, PlacementMode value)
        {
          obj.SetValue(PlacementProperty, value);
        }
    }
}
