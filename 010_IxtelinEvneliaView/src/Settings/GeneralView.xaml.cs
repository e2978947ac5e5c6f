/*
 * Tells VMGeneral when the settings page appears and disappears; the view model seen on Loaded is
 * remembered so that same one gets OnViewUnloaded.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.Settings;

    public partial class GeneralView : UserControl
    {
        private VMGeneral _vm;

        public GeneralView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this._vm = this.DataContext as VMGeneral;
            if (this._vm != null)
            {
                this._vm.OnViewLoaded();
            }
        }

        /// <summary>
        /// If the data context was not VMGeneral on load, unloading does nothing.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this._vm != null)
            {
                this._vm.OnViewUnloaded();
            }
        }
    }
}
