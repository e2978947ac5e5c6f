/*
 * Code-behind for a tip view whose button opens each URI supplied by the view model, then tells
 * the view model the permission prompt was handled.
 */
using System.Windows.Controls;
using System.Diagnostics;

#region Using Directives

using System;
using System.Windows;

#endregion

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class WishlistSyncNoPermessionTipView
    {
        #region Methods 

        public WishlistSyncNoPermessionTipView()
        {
            InitializeComponent();
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ViewModel.GameStore.VMWishlistSyncNoPermessionTip;
            // Nothing happens if the DataContext is not that view model type.
            if (vm != null)
            {
                foreach (string uri in vm.Uri)
                {
                    // Launch failures are swallowed so the remaining URIs still open and
                    // SetPermessionDealed still runs.
                    try
                    {
                        Process.Start("explorer.exe", uri);
                    }
                    catch
                    {
                    }
                }
                vm.SetPermessionDealed();
            }
        }

        #endregion
    }
}
