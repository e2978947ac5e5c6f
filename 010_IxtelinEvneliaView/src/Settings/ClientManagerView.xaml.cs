/*
 * Registers itself with VMClientManager on Loaded so the view model can switch it between an
 * initializing text and the clients panel. The state methods queue the visibility change on the
 * control's dispatcher, so they can be called from threads other than the UI thread.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.Settings;

    /// <summary>
    /// The game clients' log-ins and installs; while the client service initializes, only a loading line shows.
    /// </summary>
    public partial class ClientManagerView : UserControl, IClientManagerView
    {
        private VMClientManager _vm;

        public ClientManagerView()
        {
            InitializeComponent();
        }

        public void ViewStateGoToInitializing()
        {
            // BeginInvoke returns at once; two state calls in quick succession are applied in call
            // order on the UI thread.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.InitializingText.Visibility = Visibility.Visible;
                this.ClientsPanel.Visibility = Visibility.Collapsed;
            }));
        }

        public void ViewStateGoToInitialized()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.InitializingText.Visibility = Visibility.Collapsed;
                this.ClientsPanel.Visibility = Visibility.Visible;
            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this._vm = this.DataContext as VMClientManager;
            if (this._vm != null)
            {
                this._vm.OnViewLoaded(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The field is kept after unload; the next Loaded replaces it with the current data
            // context.
            if (this._vm != null)
            {
                this._vm.OnViewUnloaded();
            }
        }
    }
}
