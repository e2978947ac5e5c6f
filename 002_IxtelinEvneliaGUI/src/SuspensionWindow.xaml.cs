using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.ViewModel.Games;

namespace Ixtelin.Evnelia.GUI
{
    /// <summary>
    /// The small boost/restore window over the desktop (VMMainWindow.SuspensionVM); it is dragged by its body and
    /// keeps its place in the user config.
    /// </summary>
    public partial class SuspensionWindow : Window
    {
        public SuspensionWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMSuspension;
            if (vm != null)
            {
                vm.ViewLoaded(this);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMSuspension;
            if (vm != null)
            {
                vm.ViewUnloaded();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            var vm = DataContext as VMSuspension;
            if (vm != null)
            {
                vm.SaveWindowLocation();
            }
        }
    }
}
