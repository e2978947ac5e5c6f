/*
 * Cancels a GamepadTrigger's actions when the button press came from inside a popup. It does this
 * by hooking PreviewInvoke and searching the press source's visual ancestors for a popup root.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public class IgnoreIsPopup_Behavior : Behavior<GamepadTrigger>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.PreviewInvoke += AssociatedObject_PreviewInvoke;
		}

		private void AssociatedObject_PreviewInvoke(object sender, PreviewInvokeEventArgs e)
		{
			Predicate<DependencyObject> _IsPopup = (obj) => {
				DependencyObject _parent = obj;
				// The walk ends with false at the top of the visual tree, or with true at the
				// first ancestor whose type is named PopupRoot.
				while (true)
				{
					_parent = VisualUtilities.GetParentInVisualTree(_parent);
					if( _parent == null)
					{
						return false;
					}
					if ( _parent.GetType().Name == "PopupRoot")
					{
						return true;
					}
				}

			};

			if (_IsPopup(this.AssociatedObject.Args.OriginalSource as DependencyObject))
			{
				// Cancelling makes the trigger skip all of its actions for this press.
				e.Cancelling = true;
			}
		}
	}
}
