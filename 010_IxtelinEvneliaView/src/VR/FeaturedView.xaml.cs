/*
 * Code-behind that ties a VMFeatured data context to the control's lifetime: ViewLoad with this
 * view on Loaded, ViewUnload on Unloaded. It does nothing when the data context is another type.
 */
namespace Ixtelin.Evnelia.View.VR
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.VR;

    public partial class FeaturedView : UserControl
    {
        public FeaturedView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMFeatured;
            if (vm != null)
            {
                vm.ViewLoad(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMFeatured;
            if (vm != null)
            {
                vm.ViewUnload();
            }
        }
    }
}
