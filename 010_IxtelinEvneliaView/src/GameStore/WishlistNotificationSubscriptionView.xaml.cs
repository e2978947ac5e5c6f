/*
 * Code-behind for a WPF view that does nothing beyond loading its markup when it is constructed.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using System.Windows.Interop;
using System.ComponentModel.Design;

#endregion

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class WishlistNotificationSubscriptionView
    {
        #region Methods

        public WishlistNotificationSubscriptionView()
        {
            // This must run first so the elements named in the XAML exist before they are used.
            InitializeComponent();
        }

        #endregion
    }
}
