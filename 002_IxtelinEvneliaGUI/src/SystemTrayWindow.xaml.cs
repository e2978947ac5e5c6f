using System;
using System.Windows;
using Ixtelin.Evnelia.ViewModel.Games;

namespace Ixtelin.Evnelia.GUI
{
    /// <summary>
    /// The small window of the tray icon's right click (ViewModelLocator.SystemTrayWindowVM): the games to launch
    /// (or whose installation to cancel), boost, restore and the main window; it sits at the bottom right of the work
    /// area and hides when it loses the focus.
    /// </summary>
    public partial class SystemTrayWindow : Window, ISystemTrayWindow
    {
        public SystemTrayWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMSystemTrayWindow;
            if (vm != null)
            {
                vm.ViewLoaded(this);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMSystemTrayWindow;
            if (vm != null)
            {
                vm.ViewUnloaded();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Hide();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Rect workArea = SystemParameters.WorkArea;
            Left = workArea.Right - ActualWidth;
            Top = workArea.Bottom - ActualHeight;
        }

        public void StateToLoading()
        {
            LoadingText.Visibility = Visibility.Visible;
            GamesList.IsEnabled = false;
        }

        public void StateToLoaded()
        {
            LoadingText.Visibility = Visibility.Collapsed;
            GamesList.IsEnabled = true;
        }

        public void StateToBoosting()
        {
            StatusText.Text = "Boosting...";
        }

        public void StateToBoosted()
        {
            StatusText.Text = "Boosted";
        }

        public void StateToRestoring()
        {
            StatusText.Text = "Restoring...";
        }

        public void StateToRestored()
        {
            StatusText.Text = "Restored";
        }

        public void RefreshGamesView()
        {
            GamesList.Items.Refresh();
        }

        public void ViewHide()
        {
            Hide();
        }
    }
}
