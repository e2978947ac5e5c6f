/*
 * Hosts the Games section's frame: the constructor replaces the frame's view lookup with GetView,
 * and Loaded captures VMGamesNavigation, restores its current page or selects the first, then
 * registers this view.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.Model.System;
    using Ixtelin.Evnelia.ViewModel.Games;

    /// <summary>
    /// The Games section: each page comes from VMGamesNavigation.GetNewPage, and
    /// VMGamesNavigation.NavigateTo moves the frame.
    /// </summary>
    public partial class GamesNavigationView : UserControl, IVMGamesNavigationView
    {
        private VMGamesNavigation _vm;

        public GamesNavigationView()
        {
            InitializeComponent();
            this.Frame.OverrideGetView(this.GetView);
        }

        /// <summary>
        /// Non-GamesNavigationType targets, or any target before Loaded sets the view model, use
        /// the frame's default lookup; otherwise a fresh view-model page is wrapped in a
        /// ContentPresenter.
        /// </summary>
        public object GetView(object target, object args)
        {
            if (this._vm == null || !(target is GamesNavigationType))
            {
                return Frame.DefaultGetView(target);
            }

            var page = this._vm.GetNewPage((GamesNavigationType)target);
            return new ContentPresenter { Content = page };
        }

        private void GamesNavigationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before the frame moves, since GetView falls back to the default lookup while _vm
            // is null.
            this._vm = this.DataContext as VMGamesNavigation;
            if (this._vm == null)
            {
                return;
            }

            if (this._vm.CurrentPage is GamesNavigationType)
            {
                this.Frame.GoTo(this._vm.CurrentPage, null);
            }
            else
            {
                this.Frame.SelectedIndex = 0;
            }

            this._vm.ViewLoaded(this);
        }

        private void GamesNavigationView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this._vm != null)
            {
                this._vm.ViewUnloaded();
            }
        }

        public void NavigateTo(GamesNavigationType page)
        {
            // Calls while the control is not loaded are dropped.
            if (!this.IsLoaded)
            {
                return;
            }
            Frame.GoTo(page, null);
        }
    }
}
