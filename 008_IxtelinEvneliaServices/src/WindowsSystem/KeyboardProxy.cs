/*
 * Installs window-wide keyboard class handlers and can inject synthetic key presses. Space on any
 * button is turned into a Return key-down, Escape moves focus back to the window, and focus
 * changes caused by Tab or arrow keys are recorded through NavigationProxy. Initialize should run
 * once, because each RegisterClassHandler call adds another handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public static class KeyboardProxy
	{
		public static void Initialize()
		{
			ReplaceSpaceKeyToEnterKey_ForButtonBase();
			EscToClearFocus();
			MarkNavigateAfterKeyboardFocus();

			Override_KeyboardNavigation();
		}

		public static IInputElement OldFocus
		{
			get;
			private set;
		}

		public static IInputElement NewFocus
		{
			get;
			private set;
		}

		private static void Override_KeyboardNavigation()
		{
			var KeyKeyDownEvent = new KeyEventHandler((s, e) =>
			{
			});
			EventManager.RegisterClassHandler(typeof(Window), UIElement.KeyDownEvent, KeyKeyDownEvent, true);
		}

		private static void MarkNavigateAfterKeyboardFocus()
		{
			var KeyboardFocusChanging = new KeyboardFocusChangedEventHandler((s, e) =>
			{
				// Only focus changes that happen while Tab or an arrow key is held count as
				// keyboard navigation; mouse or code-driven focus changes are left to other
				// handlers.
				if (
					Keyboard.IsKeyDown(Key.Tab) ||
					Keyboard.IsKeyDown(Key.Up) || 
					Keyboard.IsKeyDown(Key.Down) || 
					Keyboard.IsKeyDown(Key.Right) || 
					Keyboard.IsKeyDown(Key.Left)
					)
				{
					if(e.NewFocus != null  )
					{
						// Focus has already moved, so only the navigation state is updated.
						e.NewFocus.Navigate(false);
					}
				}
			});
			EventManager.RegisterClassHandler(typeof(Window), UIElement.GotKeyboardFocusEvent, KeyboardFocusChanging, true);
		}

		private static void EscToClearFocus()
		{
			EventManager.RegisterClassHandler(typeof(Window), UIElement.KeyUpEvent,
				new KeyEventHandler(
					(s, e) =>
					{
						// Focusing the window itself takes keyboard focus away from the child
						// control. This handler is registered without handledEventsToo, so an
						// Escape already handled below does not reach it.
						if (e.Key == Key.Escape)
						{
							(s as Window).Focus();
						}
					}
				));
		}

		private static void ReplaceSpaceKeyToEnterKey_ForButtonBase()
		{
			EventManager.RegisterClassHandler(typeof(ButtonBase), UIElement.KeyDownEvent,
				new KeyEventHandler(
					(s, e) =>
					{
						(s as ButtonBase).SetValue(KeyboardNavigation.AcceptsReturnProperty, true);
						// Space is swallowed on key-down so the button's own Space handling never
						// runs.
						if (e.Key == Key.Space)
						{
							e.Handled = true;
						}
					}
				), true);

			//Using "UP" to Replace "Down" will cause repeat action problem.
			EventManager.RegisterClassHandler(typeof(ButtonBase), UIElement.KeyUpEvent,
				new KeyEventHandler(
					(s, e) =>
					{
						if (e.Key == Key.Space)
						{
							e.Handled = true;
							// The press is replayed as Return, which the button has been told to
							// accept through AcceptsReturn.
							RaiseKeyDownEvent(Key.Return);
						}
					}), true);
		}

		/// <summary>
		/// 
		/// if the current PresentationSource is null, then try PresentationSoure by the NavigatedElement
		/// 
		/// </summary>
		/// <param name="key"></param>
		public static void RaiseKeyDownEvent( Key key )
		{
			// A synthetic key event needs a PresentationSource to route through; it is then
			// delivered to the element that has keyboard focus.
			var _source = Keyboard.PrimaryDevice.ActiveSource;
			if (_source == null)
			{
				//if the window is deactived, the PrimaryDevice.ActiveSource will return null .....
				_source = PresentationSource.FromDependencyObject(NavigationProxy.NavigatedElement as DependencyObject);
			}
			if( _source == null)
			{
				return;
			}
			// Timestamp 0 is used because there is no real input time for the synthetic press.
			InputManager.Current.ProcessInput(
				new KeyEventArgs(Keyboard.PrimaryDevice, _source, 0, key)
				{RoutedEvent = UIElement.KeyDownEvent});
		}
	}
}
