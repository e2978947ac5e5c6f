/*
 * Code-behind for a user control that passes its Loaded and Unloaded events to a VMLatest data
 * context and keeps a header panel responsive to width. The header's markup width is read once
 * after InitializeComponent. On load and on every width change, it is compared with the root's
 * actual width less twice the content's left margin. The header then either stretches or returns
 * to its fixed width at the left. Clicks on game thumbnail buttons go to the deals-of-the-day
 * group when that group accepts the game.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class LatestView : UserControl
    {
        /// <summary>
        /// Fixed header width from the markup. It stays NaN if the markup sets no width, and that
        /// turns the resizing logic off.
        /// </summary>
        double _headerWidth = double.NaN;

        public LatestView()
        {
            this.InitializeComponent();
            // Read after InitializeComponent, because HeaderHost exists only once the markup is
            // loaded.
            this._headerWidth = this.HeaderHost.Width;
        }

        private void LatestViewLoaded(object sender, RoutedEventArgs e)
        {
            VMLatest context = this.DataContext as VMLatest;
            // A missing or differently typed data context is skipped, but the header is still
            // sized.
            if (context != null)
                context.ViewLoaded();
            InvalidHeaderWidth();
        }

        private void OnLatestViewUnloaded(object sender, RoutedEventArgs e)
        {
            VMLatest context = this.DataContext as VMLatest;
            if (context != null)
                context.ViewUnloaded();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
                InvalidHeaderWidth();
        }

        private void InvalidHeaderWidth()
        {
            // Without a usable fixed width there is nothing to restore, so the header keeps its
            // current layout.
            if (double.IsNaN(this._headerWidth) || double.IsInfinity(this._headerWidth) || this._headerWidth == 0)
                return;

            // Example: a header of 600 with a left margin of 20 needs 640. A root 630 wide
            // stretches the header, while 640 or more pins it at 600 on the left.
            if (this.Root.ActualWidth < this._headerWidth + this.MainContentHost.Margin.Left * 2)
            {
                // A NaN width with Stretch lets the header fill the available row.
                this.HeaderHost.Width = double.NaN;
                this.HeaderHost.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            else
            {
                this.HeaderHost.Width = this._headerWidth;
                this.HeaderHost.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }



        private void OnGameClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
                return;
            // Clicks from buttons bound to anything other than a game thumbnail are ignored.
            if (btn.DataContext is GameThumbnailViewModel)
                NavigateToComparePrice(btn.DataContext as GameThumbnailViewModel);
        }

        private void NavigateToComparePrice(GameThumbnailViewModel game)
        {
            VMLatest viewModel = this.DataContext as VMLatest;
            if (viewModel == null)
                return;
            // Deals are reached only when Groups is non-null, though DealsOfTheDay is read
            // separately. If the group is null or refuses the game, the click does nothing.
            if (viewModel.Groups != null)
            {
                DealsOfTheDayGroup group = viewModel.DealsOfTheDay;
                if (group != null && group.CanGoToDeals(game))
                {
                    group.GoToDeals(game);
                    return;
                }
            }
        }
    }
}
