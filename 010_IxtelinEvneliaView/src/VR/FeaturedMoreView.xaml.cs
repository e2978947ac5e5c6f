/*
 * Code-behind that ties a VMFeaturedMore data context to the control's lifetime: ViewLoad with
 * this view on Loaded, ViewUnload on Unloaded. It does nothing when the data context is another
 * type.
 */
namespace Ixtelin.Evnelia.View.VR
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.VR;

    public partial class FeaturedMoreView : UserControl
    {
        public FeaturedMoreView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMFeaturedMore;
            if (vm != null)
            {
                vm.ViewLoad(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMFeaturedMore;
            if (vm != null)
            {
                vm.ViewUnload();
            }
        }
    }
}
