/*
 * Code-behind that ties a VMGuide data context to the control's lifetime: LoadView with this view
 * on Loaded, UnloadView on Unloaded. It does nothing when the data context is another type.
 */
namespace Ixtelin.Evnelia.View.VR
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.VR;

    public partial class GuideView : UserControl
    {
        public GuideView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMGuide;
            if (vm != null)
            {
                vm.LoadView(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMGuide;
            if (vm != null)
            {
                vm.UnloadView();
            }
        }
    }
}
