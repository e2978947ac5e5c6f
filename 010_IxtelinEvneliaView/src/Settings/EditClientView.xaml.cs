namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.Settings;

    /// <summary>
    /// A PasswordBox can't be bound: it shows the stored password on load and hands each change to VMEditClient.
    /// </summary>
    public partial class EditClientView : UserControl
    {
        public EditClientView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as VMEditClient;
            if (vm != null)
            {
                this.PasswordBox.Password = vm.Password ?? string.Empty;
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as VMEditClient;
            if (vm != null)
            {
                vm.Password = this.PasswordBox.Password;
            }
        }
    }
}
