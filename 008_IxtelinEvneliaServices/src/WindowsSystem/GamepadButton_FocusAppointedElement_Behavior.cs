/*
 * When the chosen gamepad button is pressed inside the attached element, it resolves the
 * AppointedElement name through Gamepad.GetAppointedTargetFocusElement, focuses that element and
 * marks it as navigated. The press is marked handled only when a UIElement was found. Otherwise it
 * keeps routing.
 */
using Ixtelin.Evnelia.Services;
using System.Windows;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public class GamepadButton_FocusAppointedElement_Behavior : Behavior<UIElement>
	{
		public GamepadButton Button
		{
			get;
			set;
		}

		public string AppointedElement
		{
			get;
			set;
		}

		private GamepadButtonEventHandler _LocalHandler;

		protected override void OnAttached()
		{
			_LocalHandler = new GamepadButtonEventHandler((s, e) =>
			{
				if (e.Button == this.Button)
				{
					var _target = Gamepad.GetAppointedTargetFocusElement(AppointedElement) as UIElement;
					if (_target != null)
					{
						_target.Navigate(true);
						e.Handled = true;
					}
				}
			});
			// This handler is added without handledEventsToo, so a press already handled deeper in
			// the tree never reaches it.
			AssociatedObject.AddHandler(Gamepad.ButtonPressedEvent, _LocalHandler);
			base.OnAttached();
		}

		protected override void OnDetaching()
		{
			if (_LocalHandler != null)
			{
				AssociatedObject.RemoveHandler(Gamepad.ButtonPressedEvent, _LocalHandler);
				_LocalHandler = null;
			}
			base.OnDetaching();
		}
	}
}
