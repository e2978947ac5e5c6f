/*
 * Code-behind for a wishlist settings panel that works through a VMThirdpartWishlistSync taken
 * from DataContext. On first load it runs four awaited view-model calls in turn, putting the
 * returned privacy value into the checkbox. A checkbox click saves the new privacy and puts the
 * box back if saving fails. Three label handlers each show or hide their own detail panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.GameStore.Models;

namespace Ixtelin.Evnelia.View.Settings
{
    /// <summary>
    /// Interaction logic for WishlistSettingView.xaml
    /// </summary>
    public partial class WishlistSettingView : UserControl
    {
        public WishlistSettingView()
        {
            InitializeComponent();
            // The handler removes itself when it runs, so the loading below happens only on the
            // first Loaded event.
            this.Loaded += WishlistSettingView_Loaded;
        }

        private async void WishlistSettingView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= WishlistSettingView_Loaded;
            // If DataContext is not this view-model type, nothing loads and the checkbox keeps its
            // XAML state.
            var vm = this.DataContext as VMThirdpartWishlistSync;
            if (vm != null)
            {
                await vm.LoadGameStoreSettings();
                PublicWishlistCheckBox.IsChecked = await vm.GetWishlistPrivacy();
                await vm.CheckThirdPartConnectStatus();
                await vm.GetSyncResult();
            }
        }

        private async void PublicWishlistCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as VMThirdpartWishlistSync;
            if (vm == null)
                return;
            bool isPublic = PublicWishlistCheckBox.IsChecked == true;
            // The click has already toggled the box, so on a false result it goes back. For
            // example, unchecked to checked gives isPublic true, and a failed save sets it back to
            // false.
            if (!await vm.SaveWishlistPrivacy(isPublic ? WishlistPrivacy.Public : WishlistPrivacy.Private))
                PublicWishlistCheckBox.IsChecked = !isPublic;
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // IsVisible is also false while an ancestor is hidden, so a click then sets the panel
            // to Visible.
            if (spSteamDetail.IsVisible)
            {
                spSteamDetail.Visibility = Visibility.Collapsed;
            }
            else
            {
                spSteamDetail.Visibility = Visibility.Visible;
            }
        }

        private void Label_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (spGogDetail.IsVisible)
            {
                spGogDetail.Visibility = Visibility.Collapsed;
            }
            else
            {
                spGogDetail.Visibility = Visibility.Visible;
            }
        }

        private void Label_MouseDown_2(object sender, MouseButtonEventArgs e)
        {
            if (spGgDetail.IsVisible)
            {
                spGgDetail.Visibility = Visibility.Collapsed;
            }
            else
            {
                spGgDetail.Visibility = Visibility.Visible;
            }
        }
    }
}
