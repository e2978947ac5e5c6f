/*
 * Runs its actions when one chosen gamepad button is pressed on or inside the attached element. It
 * sees the press even when an inner handler has already handled it.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	public class GamepadTrigger : TriggerBase<UIElement>
	{
		public GamepadButton GameButton
		{
			get;
			set;
		}

		public Boolean Handled
		{
			get;
			set;
		}

		public GamepadButtonRoutedEventArgs Args
		{
			get;
			private set;
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.AddHandler(Gamepad.ButtonPressedEvent, new GamepadButtonEventHandler(On_GamepadButtonPressed), true);
		}

		protected override void OnDetaching()
		{
			this.AssociatedObject.RemoveHandler(Gamepad.ButtonPressedEvent, new GamepadButtonEventHandler(On_GamepadButtonPressed));
			base.OnDetaching();
		}

		private void On_GamepadButtonPressed(object sender, GamepadButtonRoutedEventArgs args)
		{
			if ((args.Button == GameButton))
			{
				// Args is stored before InvokeActions because PreviewInvoke handlers, such as
				// IgnoreIsPopup_Behavior, read it to decide whether to cancel.
				this.Args = args;
				base.InvokeActions(args);
				// Handled is only ever set by this trigger, never cleared, so whatever
				// earlier handlers left in the event is kept.
				args.Handled = args.Handled || this.Handled;
			}
		}
	}
}
