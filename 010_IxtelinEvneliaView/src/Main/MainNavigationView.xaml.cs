/*
 * Hosts the main frame. Until Loaded captures VMMainNavigation, GetView falls back to the frame's
 * default lookup; after it, each MainNavigationType target becomes a fresh view-model page in a
 * ContentPresenter.
 */
namespace Ixtelin.Evnelia.View.Main
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.Model.System;
    using Ixtelin.Evnelia.ViewModel;

    /// <summary>
    /// The main navigation: each section's page comes from VMMainNavigation.GetNewPage, and
    /// VMMainNavigation.NavigateTo moves the frame.
    /// </summary>
    public partial class MainNavigationView : UserControl
    {
        private VMMainNavigation _vm;

        public MainNavigationView()
        {
            InitializeComponent();
            this.Frame.OverrideGetView(this.GetView);
        }

        public object GetView(object target, object args)
        {
            if (this._vm == null || !(target is MainNavigationType))
            {
                return Frame.DefaultGetView(target);
            }

            var page = this._vm.GetNewPage((MainNavigationType)target);
            return new ContentPresenter { Content = page };
        }

        private void MainNavigationView_Loaded(object sender, RoutedEventArgs e)
        {
            this._vm = this.DataContext as VMMainNavigation;
            if (this._vm == null)
            {
                return;
            }

            // The view model is handed a callback that moves this control's frame to any target it
            // names.
            this._vm.SetNavigateToAction(target => this.Frame.GoTo(target, null));
            // A stored MainNavigationType page is reopened; anything else, including null, selects
            // the frame's first item.
            if (this._vm.CurrentPage is MainNavigationType)
            {
                this.Frame.GoTo(this._vm.CurrentPage, null);
            }
            else
            {
                this.Frame.SelectedIndex = 0;
            }
        }
    }
}
