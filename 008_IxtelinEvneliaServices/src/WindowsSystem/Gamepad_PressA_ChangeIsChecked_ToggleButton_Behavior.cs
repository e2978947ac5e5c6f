/*
 * On attach, hands the toggle button to VisualUtilities.PressA_ChangeIsChecked before the base
 * attach runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public class Gamepad_PressA_ChangeIsChecked_ToggleButton_Behavior : Behavior<ToggleButton>
	{
		protected override void OnAttached()
		{
			VisualUtilities.PressA_ChangeIsChecked(AssociatedObject);
			base.OnAttached();
		}
	}
}
