/*
 * Login screen code-behind that sends initial navigation to the account box, copies the password
 * into the VMLogin view model, routes the gamepad A button from the password box, and opens
 * hyperlinks through explorer.exe.
 */
namespace Ixtelin.Evnelia.View.SSO
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Ixtelin.Evnelia.Services.WindowsSystem;
    using Ixtelin.Evnelia.ViewModel.SSO;

    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            this.InitializeComponent();

            NavigationProxy.Navigate(this.AccountTextBox, true);
            // WPF raises Loaded each time the control joins a visual tree, so returning to this
            // view targets the account box again.
            this.Loaded += (s, e) =>
            {
                NavigationProxy.Navigate(this.AccountTextBox, true);
            };
        }

        // A PasswordBox can't be bound: hand its text to the view model as it changes.
        private void loginPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not a VMLogin, the typed password is not passed on.
            var vm = this.DataContext as VMLogin;
            if (vm != null)
            {
                vm.Password = this.loginPassword.Password;
            }
        }

        private void On_loginPassword__GamepadButtonPressed(object sender, GamepadButtonRoutedEventArgs args)
        {
            if (args.Button == GamepadButton.A)
            {
                // A disabled login button cannot take navigation, so the forgotten-password link
                // is used instead.
                if (this.btnLogin.IsEnabled)
                {
                    NavigationProxy.Navigate(btnLogin, true);
                }
                else
                {
                    NavigationProxy.Navigate(ForgetPassword_Hyperlink, true);
                }
                // Only A is consumed; other buttons keep routing.
                args.Handled = true;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Any failure to start explorer is silently ignored.
                Process.Start("explorer.exe", e.Uri.OriginalString);
            }
            catch { }
            // Marked handled even after a failure, so the link does not attempt its own
            // navigation.
            e.Handled = true;
        }
    }
}
