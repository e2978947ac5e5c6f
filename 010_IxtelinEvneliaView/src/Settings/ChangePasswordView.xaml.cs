/*
 * Each box's whole current text is copied on every change, never edits. No values flow back, so
 * the boxes start empty whatever the view model holds.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.Settings;

    /// <summary>
    /// A PasswordBox can't be bound: each one hands its text to VMChangePassword as it changes.
    /// </summary>
    public partial class ChangePasswordView : UserControl
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Looked up from DataContext on each access, so a replaced data context is picked up and a
        /// non-matching one yields null.
        /// </summary>
        private VMChangePassword ViewModel
        {
            get { return this.DataContext as VMChangePassword; }
        }

        private void OldPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.OldPassword = this.OldPasswordBox.Password;
            }
        }

        private void NewPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.NewPassword = this.NewPasswordBox.Password;
            }
        }

        private void ConfirmPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.ConfirmPassword = this.ConfirmPasswordBox.Password;
            }
        }
    }
}
