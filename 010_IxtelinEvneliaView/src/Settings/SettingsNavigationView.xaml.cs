/*
 * Keeps the settings frame and VMSettingsNavigation.CurrentPage in step in both directions. The
 * frame asks GetView for each page, which the view model builds; when CurrentPage changes outside
 * that call, the frame is moved to it. The _isGettingView flag separates the two paths.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.Model.System;
    using Ixtelin.Evnelia.ViewModel.Settings;

    /// <summary>
    /// The settings section: each page comes from VMSettingsNavigation.GetNewPage. A page chosen from
    /// elsewhere (GetNewPage called by the application bar's Edit Profile) moves the frame too.
    /// </summary>
    public partial class SettingsNavigationView : UserControl
    {
        private VMSettingsNavigation _vm;
        /// <summary>
        /// True only while GetView is inside GetNewPage, so a CurrentPage change raised during that
        /// call is not echoed back to the frame as another GoTo.
        /// </summary>
        private bool _isGettingView;

        public SettingsNavigationView()
        {
            InitializeComponent();
            this.Frame.OverrideGetView(this.GetView);
        }

        public object GetView(object target, object args)
        {
            if (this._vm == null || !(target is SettingNavigationType))
            {
                return Frame.DefaultGetView(target);
            }

            // The finally resets the flag even if GetNewPage throws; otherwise every later outside
            // change would be ignored.
            this._isGettingView = true;
            try
            {
                var page = this._vm.GetNewPage((SettingNavigationType)target);
                return new ContentPresenter { Content = page };
            }
            finally
            {
                this._isGettingView = false;
            }
        }

        private void SettingsNavigationView_Loaded(object sender, RoutedEventArgs e)
        {
            this._vm = this.DataContext as VMSettingsNavigation;
            if (this._vm == null)
            {
                return;
            }

            // Removing before adding keeps a single subscription however many times Loaded fires.
            this._vm.PropertyChanged -= this.Vm_PropertyChanged;
            this._vm.PropertyChanged += this.Vm_PropertyChanged;
            if (this._vm.CurrentPage is SettingNavigationType)
            {
                this.Frame.GoTo(this._vm.CurrentPage, null);
            }
            else
            {
                this.Frame.SelectedIndex = 0;
            }
        }

        private void SettingsNavigationView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this._vm != null)
            {
                this._vm.PropertyChanged -= this.Vm_PropertyChanged;
            }
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of CurrentPage to a settings page type move the frame; null or other
            // values are ignored.
            if (e.PropertyName == "CurrentPage" && !this._isGettingView && this._vm.CurrentPage is SettingNavigationType)
            {
                this.Frame.GoTo(this._vm.CurrentPage, null);
            }
        }
    }
}
