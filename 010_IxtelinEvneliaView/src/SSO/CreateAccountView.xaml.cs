/*
 * Keeps VMCreateAccount's Password and ConfirmPassword equal to the two password boxes by copying
 * each box's full text on every change.
 */
namespace Ixtelin.Evnelia.View.SSO
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.SSO;

    public partial class CreateAccountView : UserControl
    {
        public CreateAccountView()
        {
            InitializeComponent();
        }

        // A PasswordBox can't be bound: hand its text to the view model as it changes.
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // If the data context is not VMCreateAccount, keystrokes are simply not forwarded.
            var vm = this.DataContext as VMCreateAccount;
            if (vm != null)
            {
                vm.Password = this.PasswordBox.Password;
            }
        }

        /// <summary>
        /// Same copy for the confirmation box; this control never compares the two values.
        /// </summary>
        private void ConfirmPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as VMCreateAccount;
            if (vm != null)
            {
                vm.ConfirmPassword = this.ConfirmPasswordBox.Password;
            }
        }
    }
}
