/*
 * Forwards user actions on the wishlist view to the VMWishlist held in DataContext and to its
 * WishlistSync object, and builds the unavailable-games text itself. Loaded attaches the
 * genre-popup and Unloaded handlers and starts the sync checks, and Unloaded removes both handlers
 * again, so repeated load cycles do not stack handlers. Most handlers as-cast DataContext and skip
 * their work when it is not a VMWishlist. The unavailable-games list switches between a
 * three-entry preview and the full list through two panels and ShowUnavailableGame.
 */
namespace Ixtelin.Evnelia.View.GameStore
{
    using Ixtelin.Evnelia.ViewModel.GameStore;
    using Ixtelin.Evnelia.View.GameStore.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.Evnelia.Model.System;
    using System.Text;
    using System.Collections.Generic;
    using Ixtelin.Evnelia.ViewModel;
    using System.Windows.Input;
    using Ixtelin.Evnelia.Services;

    /// <summary>
    /// Interaction logic for WishListView.xaml
    /// </summary>
    public partial class WishListView : UserControl
    {
        public WishListView()
        {
            InitializeComponent();

            this.Loaded += WishListView_Loaded;
            // On every language notification the DataContext is reassigned from ViewModelLocator,
            // so the view uses whatever wishlist view model the locator returns at that moment.
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this,
                (lang) =>
                {
                    this.DataContext = ViewModelLocator.GameStoreWishListVM;
                });
        }

        /// <summary>
        /// The method is async void, so control returns to the dispatcher at the await, and
        /// UpdatePrivacySetting runs only after the sync status check has finished.
        /// </summary>
        private async void WishListView_Loaded(object sender, RoutedEventArgs e)
        {
            genreComboBox.PopupClosedEvent += genreComboBox_PopupClosedEvent;
            this.Unloaded += WishListView_Unloaded;
            VMWishlist wishlistVM = this.DataContext as VMWishlist;
            if (wishlistVM != null)
            {
                wishlistVM.UpdateServerTime();
                // Both go through the wishlist sync's one client, which answers Busy to a second call at once.
                await wishlistVM.CheckWishlistSyncStatus();
                wishlistVM.UpdatePrivacySetting();
            }
        }
        /// <summary>
        /// Removes both subscriptions that Loaded added, this handler included, and then calls
        /// ReSetToShowStatus on the sync object.
        /// </summary>
        private void WishListView_Unloaded(object sender, RoutedEventArgs e)
        {
            genreComboBox.PopupClosedEvent -= genreComboBox_PopupClosedEvent;
            this.Unloaded -= WishListView_Unloaded;
            VMWishlist wishlistVM = this.DataContext as VMWishlist;
            if (wishlistVM != null)
            {
                wishlistVM.WishlistSync.ReSetToShowStatus();
            }
        }

        private void genreComboBox_PopupClosedEvent(object sender, Evnelia.Toolkit.Controls.MultipleComboBoxArgs e)
        {
            VMWishlist vm = this.DataContext as VMWishlist;
            if (vm == null)
            {
                return;
            }
            vm.Refresh(e.IsChagned, vm.IsContainsFreeGame);
        }

        void _tv_scrollviewer__ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            var vm = this.DataContext as VMWishlist;
            var scroll = sender as System.Windows.Controls.ScrollViewer;
            // The next page loads only while scrolling down, within 300 units of the bottom, with
            // content to scroll and with the command's permission. Example: with ScrollableHeight
            // 1000, an offset of 700 or more triggers it and 699 does not; ScrollableHeight 0
            // never triggers.
            if (e.VerticalChange > 0 && e.VerticalOffset >= scroll.ScrollableHeight - 300 && scroll.ScrollableHeight > 0 && vm.LoadNextPageCommand.CanExecute(null))
            {
                vm.LoadNextPageCommand.Execute(null);
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter searches with the view model's current SearchText, and the key is marked
            // handled even when there is no view model.
            if (e.Key == Key.Return)
            {
                VMWishlist searchVM = this.DataContext as VMWishlist;

                if (searchVM != null)
                {
                    searchVM.Search(searchVM.SearchText);
                }

                e.Handled = true;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            VMWishlist wishlistVM = this.DataContext as VMWishlist;
            if (wishlistVM != null)
            {
                wishlistVM.WishlistSync.ShowRemainedTolink = false;
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            VMWishlist wishlistVM = this.DataContext as VMWishlist;
            if (wishlistVM != null)
            {
                wishlistVM.WishlistSync.IsShowSuccess = false;
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            VMWishlist wishlistVM = this.DataContext as VMWishlist;
            if (wishlistVM != null)
            {
                wishlistVM.WishlistSync.RefreshUnavailableGames();
            }
        }

        private void txtUnavailables_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // This acts only when txtUnavailables1 is visible, whatever the sender. It fills the
            // three-entry preview and offers view-more only when there are more than three
            // unavailable games; with three or fewer, or no collection, both panels are collapsed.
            if (txtUnavailables1.IsVisible)
            {
                ShowUnavailableGame(MORE_COUNT);
                VMWishlist wishlistVM = this.DataContext as VMWishlist;
                if (wishlistVM != null)
                {
                    if (wishlistVM.WishlistSync.UnavailableGames != null && wishlistVM.WishlistSync.UnavailableGames.Count > MORE_COUNT)
                    {
                        spViewMore.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        spViewMore.Visibility = Visibility.Collapsed;
                        spViewLess.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// LESS_COUNT is -1, which ShowUnavailableGame reads as every entry, and the panels swap so
        /// that only view-less is shown.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            spViewMore.Visibility = Visibility.Collapsed;
            spViewLess.Visibility = Visibility.Visible;
            ShowUnavailableGame(LESS_COUNT);
        }
        /// <summary>
        /// Writes two parallel texts with one line per game: a bullet and the key in
        /// txtUnavailables1, and the GameStore_GameOn resource formatted with the value in
        /// txtUnavailables2, so line n of each box describes the same game.
        /// </summary>
        private void ShowUnavailableGame(int count)
        {
            if (txtUnavailables1.IsVisible)
            {
                VMWishlist wishlistVM = this.DataContext as VMWishlist;
                if (wishlistVM != null && wishlistVM.WishlistSync.UnavailableGames != null)
                {
                    string strGameOn = UtilityHelper.GetStringResources("GameStore_GameOn");
                    StringBuilder sb1 = new StringBuilder();
                    StringBuilder sb2 = new StringBuilder();
                    // Example: with 5 games, a count of 3 writes three lines and a count of -1
                    // sets tempCount to 5 and writes all five. With an empty collection both boxes
                    // end up empty.
                    int tempCount = (count == -1 ? wishlistVM.WishlistSync.UnavailableGames.Count : count);

                    foreach (KeyValuePair<string, string> game in wishlistVM.WishlistSync.UnavailableGames)
                    {
                        sb1.Append(" ·  ");
                        sb1.Append(game.Key);
                        sb2.Append(string.Format(strGameOn, game.Value));
                        sb1.Append("\r\n");
                        sb2.Append("\r\n");
                        tempCount--;
                        if (tempCount == 0)
                        {
                            break;
                        }
                    }
                    this.txtUnavailables1.Text = sb1.ToString();
                    this.txtUnavailables2.Text = sb2.ToString();
                }
            }
        }

        private const int MORE_COUNT = 3;
        private const int LESS_COUNT = -1;

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            VMWishlist wishlistVM = this.DataContext as VMWishlist;
            if (wishlistVM != null)
            {
                wishlistVM.WishlistSync.HasNopermession = false;
            }
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            VMWishlist wishlistVM = this.DataContext as VMWishlist;
            if (wishlistVM != null && wishlistVM.WishlistSync.NoPermessoinWebUri != null)
            {
                // Each URI is handed to explorer.exe inside its own try, so a start that fails is
                // ignored and the remaining URIs are still opened.
                foreach (string strUri in wishlistVM.WishlistSync.NoPermessoinWebUri)
                {
                    try
                    {
                        Process.Start("explorer.exe", strUri);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Goes back to the preview: view-more is shown, view-less is hidden, and the text is
        /// rebuilt with three entries.
        /// </summary>
        private void btnLess_Click(object sender, RoutedEventArgs e)
        {
            spViewMore.Visibility = Visibility.Visible;
            spViewLess.Visibility = Visibility.Collapsed;
            ShowUnavailableGame(MORE_COUNT);
        }

        private void Label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // IsVisible is also false when an ancestor is hidden, and in that case this toggle
            // sets the panel to Visible.
            if (spShareWishlist.IsVisible)
            {
                spShareWishlist.Visibility = Visibility.Collapsed;
            }
            else
            {
                spShareWishlist.Visibility = Visibility.Visible;
            }

        }

        private void spShareWishlist_MouseLeave(object sender, MouseEventArgs e)
        {
            if (spShareWishlist.IsVisible)
            {
                spShareWishlist.Visibility = Visibility.Collapsed;
            }
        }
    }
}
