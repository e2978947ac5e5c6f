/*
 * Hosts the utilities section in a Frame whose pages are built by the VMUtilitiesNavigation taken
 * from DataContext on load. GetView replaces the Frame's default page lookup. Once the view model
 * is cached, navigation targets of type UtilitiesNavigationType become fresh pages. Each page
 * change is reported, together with the main navigation page, to a navigation-bar detect module.
 * Load and unload are forwarded to the view model.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.Model.BigData.Interfaces;
    using Ixtelin.Evnelia.Model.System;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.BigData;
    using Ixtelin.Evnelia.ViewModel;
    using Ixtelin.Evnelia.ViewModel.Utilities;

    public partial class UtilitiesNavigationView : IUtilitiesView
    {
        private VMUtilitiesNavigation _vm;

        public UtilitiesNavigationView()
        {
            InitializeComponent();
            // The Frame's view lookup is hooked before any page is selected, so every navigation
            // goes through GetView.
            this.Frame.OverrideGetView(this.GetView);
            this.Frame.PageChanged += this.Frame_PageChanged;
        }

        /// <summary>
        /// This handler is async void, so the catch keeps a failed report or serialization from
        /// escaping it. Failures are only logged.
        /// </summary>
        private async void Frame_PageChanged(object sender, EventArgs e)
        {
            try
            {
                var mainNavigationVM = ViewModelLocator.MainWindowVM.ActiveVM as VMMainNavigation;
                var utilitiesNavigationVM = this.DataContext as VMUtilitiesNavigation;
                var navigationBarDetectModule = DCSService.GetDetectModule<INavigationBarDetectModule>();
                // Reporting is skipped silently if the main view model is not VMMainNavigation,
                // the DataContext is not set, or no detect module is registered.
                if (mainNavigationVM != null && utilitiesNavigationVM != null && navigationBarDetectModule != null)
                {
                    navigationBarDetectModule.PageChanged(mainNavigationVM.CurrentPage, utilitiesNavigationVM.CurrentPage);
                    await navigationBarDetectModule.SerializeAvroDataToFileAync();
                }
            }
            catch (Exception exception)
            {
                UtilityHelper.PrintLog(string.Format("[UtilitiesNavigationView] Frame_PageChanged failed.\r\n{0}", exception), null, true);
            }
        }

        public object GetView(object target, object args)
        {
            // Before Loaded caches _vm, or for targets that are not UtilitiesNavigationType, the
            // Frame's default lookup is used.
            if (this._vm == null || !(target is UtilitiesNavigationType))
            {
                return Frame.DefaultGetView(target);
            }

            // A new page is requested for each navigation and wrapped in a ContentPresenter for
            // the Frame.
            var page = this._vm.GetNewPage((UtilitiesNavigationType)target);
            return new ContentPresenter { Content = page };
        }

        private void SettingNavigationView_Loaded(object sender, RoutedEventArgs e)
        {
            this._vm = this.DataContext as VMUtilitiesNavigation;
            if (this._vm == null)
            {
                return;
            }

            // A null current page, or one whose text is empty, means no page has been chosen, so
            // the first Frame entry is selected.
            if (this._vm.CurrentPage == null || string.IsNullOrEmpty(this._vm.CurrentPage.ToString()))
            {
                // on first launch, we always default to the first page
                this.Frame.SelectedIndex = 0;
            }
            else
            {
                this.Frame.GoTo((UtilitiesNavigationType)this._vm.CurrentPage, null);
            }

            // ViewLoaded runs after the initial page is selected.
            this._vm.ViewLoaded(this);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this._vm != null)
            {
                this._vm.ViewUnloaded();
            }
        }

        public void NavigateTo(UtilitiesNavigationType page)
        {
            // Calls made before the view is loaded are dropped, not queued.
            if (!this.IsLoaded)
            {
                return;
            }
            Frame.GoTo(page, null);
        }
    }
}
