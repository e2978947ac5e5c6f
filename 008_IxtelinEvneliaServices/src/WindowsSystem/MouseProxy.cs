/*
 * Records mouse clicks as navigation and reads or moves the screen cursor through WinApi.
 * Initialize must be called once to install a left-button-down class handler on every Window. That
 * handler also sees clicks that were already handled.
 */
using Ixtelin.Evnelia.ImportLibrary;
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public static class MouseProxy
	{
		public static void Initialize()
		{
			var MouseLeftDownEvent = new MouseButtonEventHandler((ms, me) => {

				var _target = me.MouseDevice.Target;
				if (_target == null)
				{
					return;
				}

				// A click on a part that cannot take focus is moved up the visual tree to the
				// nearest focusable, enabled ancestor. If none exists the result is null, and
				// Navigate then ignores it.
				if (!_target.CanFocus())
				{
					//Find
					_target = VisualUtilities.FindAncestor<DependencyObject>(_target as DependencyObject,	(v)=>
						{
							var element = v as IInputElement;
							if(element == null)
							{
								return false;
							}
							return element.CanFocus();
						}) as IInputElement;	
				};
				// The element is only marked as navigated here; Focus is not called.
				_target.Navigate(false);
			});
			EventManager.RegisterClassHandler(typeof(Window), UIElement.MouseLeftButtonDownEvent, MouseLeftDownEvent, true);
		}

		public static Point GetPosition()
		{
			// Cursor coordinates come from GetCursorPos, so they are screen pixels, not WPF
			// device-independent units.
			WinApi.Win32Point w32Mouse = new WinApi.Win32Point();
			WinApi.GetCursorPos(ref w32Mouse);
			return new Point((double)w32Mouse.X, (double)w32Mouse.Y);
		}

		public static void SetPosition(Point position)
		{
			// The casts truncate toward zero, e.g. (10.7, 5.2) places the cursor at (10, 5).
			WinApi.SetCursorPos((Int32)position.X, (Int32)position.Y);
		}
	}
}
