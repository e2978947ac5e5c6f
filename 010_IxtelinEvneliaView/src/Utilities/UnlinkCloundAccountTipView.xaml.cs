/*
 * Code-behind for the prompt about unlinking a cloud account. It maps the gamepad B button to the
 * cancel button's command, so a controller can dismiss the prompt.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using Ixtelin.Evnelia.Services.WindowsSystem;

    public partial class UnlinkCloundAccountTipView
    {
        public UnlinkCloundAccountTipView()
        {
            this.InitializeComponent();
            // The handler is registered on the view root, so a B press raised anywhere inside the
            // view reaches it. Other buttons are ignored.
            this.AddHandler(Gamepad.ButtonPressedEvent, new GamepadButtonEventHandler((sender, e) =>
                                                                                          {
                                                                                              if (e.Button == GamepadButton.B)
                                                                                              {
                                                                                                  if (this.CancelButton.Command != null)
                                                                                                  {
                                                                                                      this.CancelButton.Command.Execute(this.CancelButton.CommandParameter);
                                                                                                  }

                                                                                                  // The event is marked handled whether or not a
                                                                                                  // command was present, so the B press does not also
                                                                                                  // act on enclosing views.
                                                                                                  e.Handled = true;
                                                                                              }
                                                                                          }));
        }
    }
}
