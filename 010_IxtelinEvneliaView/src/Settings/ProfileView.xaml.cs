/*
 * Asks VMProfile to initialise its resources each time the profile page loads; a different data
 * context makes loading do nothing.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.Settings;

    public partial class ProfileView : UserControl
    {
        public ProfileView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as VMProfile;
            if (vm != null)
            {
                vm.InitResources();
            }
        }
    }
}
