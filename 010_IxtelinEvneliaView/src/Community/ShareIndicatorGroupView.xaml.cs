/*
 * Handles gamepad buttons for the share lists in this view. Pressing B runs the command of the
 * first button inside the list item returned by RelocateContainer. BACK is marked handled so it
 * goes no further than this panel.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Community {
    using Ixtelin.Evnelia.Services.WindowsSystem;
    using System.Windows;

	/// <summary>
	/// Interaction logic for ShareIndicatorGroupView.xaml
	/// </summary>
	public partial class ShareIndicatorGroupView : UserControl
	{
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="ShareIndicatorGroupView"/> class.
		/// </summary>
		public ShareIndicatorGroupView()
		{
			this.InitializeComponent();

			var h = new GamepadButtonEventHandler((s,e) =>
			{
			    switch (e.Button)
			    {
                    case GamepadButton.B:
			            ListBox listBox = e.Source as ListBox;
                        // When no item container is found, the press is left unhandled.
                        ListBoxItem container = listBox.RelocateContainer();
                        if (container == null)
                        {
			                return;
                        }
			            // The predicate accepts any Button, so the first one found in the item's
			            // visual tree is used.
			            Button ctrl = container.FindInVisualTree<Button>((Button c) => true, 0);
			            ctrl.Command.Execute(ctrl.CommandParameter);
			            e.Handled = true;
			            break;
                    case GamepadButton.BACK:
					    e.Handled = true;
                        break;
			    }
            });
            // AddHandler on the panel catches presses raised by any of the list boxes inside it.
            this.ShareGroup_ListBoxes_Panel.AddHandler(Gamepad.ButtonPressedEvent, h);
		}
		#endregion
	}
}
