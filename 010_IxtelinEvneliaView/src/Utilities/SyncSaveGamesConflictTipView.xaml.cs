/*
 * Code-behind for the save-sync conflict prompt. It maps the gamepad B button to the cancel
 * button's command. It also gives the two conflict-option radio buttons a shared group name of
 * their own.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Windows;
    using Ixtelin.Evnelia.Services.WindowsSystem;

    public partial class SyncSaveGamesConflictTipView
    {
        public SyncSaveGamesConflictTipView()
        {
            this.InitializeComponent();
            // The handler is added at the view root, so a B press raised inside the view reaches
            // it.
            this.AddHandler(Gamepad.ButtonPressedEvent, new GamepadButtonEventHandler((sender, e) =>
                                                                                          {
                                                                                              if (e.Button == GamepadButton.B)
                                                                                              {
                                                                                                  if (this.CancelButton.Command != null)
                                                                                                  {
                                                                                                      this.CancelButton.Command.Execute(this.CancelButton.CommandParameter);
                                                                                                  }

                                                                                                  // The press is marked handled even when the cancel
                                                                                                  // button has no command, so it goes no further up
                                                                                                  // the tree.
                                                                                                  e.Handled = true;
                                                                                              }
                                                                                          }));

            // The group name comes from this instance's hash code. The two options exclude each
            // other but are kept apart from radio buttons in other instances that get a different
            // hash.
            var group = this.GetHashCode().ToString();
            this.SyncConflictOption1RadioButton.GroupName = group;
            this.SyncConflictOption2RadioButton.GroupName = group;
        }
    }
}
