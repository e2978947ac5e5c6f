/*
 * Hosts a coupon's embedded browser and shows or hides a load-failure message according to Status.
 * It hands itself to a VMCoupon data context through ViewLoaded and detaches through ViewUnloaded.
 * These calls follow the control's Loaded and Unloaded events and any change of data context.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.View.Commons;
using Ixtelin.Evnelia.Toolkit.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary>
    /// Interaction logic for CouponView.xaml
    /// </summary>
    public partial class CouponView : UserControl, ICouponView
    {
        CouponViewStatuses _status;
        public CouponViewStatuses Status
        {
            get { return _status; }
            set
            {
                // Setting the same status again returns early and does not touch the message's
                // visibility.
                if (_status == value)
                    return;
                _status = value;

                SetViewStatus(value);
            }
        }

        public Chromium Browser
        {
            get { return WebBrowser; }
        }

        public CouponView()
        {
            this.InitializeComponent();
            // The setter skips values equal to the field, so the constructor applies the default
            // status directly to put the message in a known state.
            SetViewStatus(_status);
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is VMCoupon)
                ((VMCoupon)this.DataContext).ViewLoaded(this);
        }

        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is VMCoupon)
                ((VMCoupon)this.DataContext).ViewUnloaded();
        }

        void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The previous view model is released first, so it no longer works against this view.
            if (e.OldValue is VMCoupon)
                ((VMCoupon)e.OldValue).ViewUnloaded();

            // A context assigned before the control is loaded is not attached here, because
            // UserControl_Loaded attaches it once loading happens.
            if (e.NewValue is VMCoupon && this.IsLoaded)
                ((VMCoupon)e.NewValue).ViewLoaded(this);
        }

        private void SetViewStatus(CouponViewStatuses status)
        {
            // Only LoadFail shows the failure message; every other value, including unknown ones,
            // collapses it.
            switch (status)
            {
                case CouponViewStatuses.Loaded:
                    LoadFailedMessage.Visibility = Visibility.Collapsed;
                    break;
                case CouponViewStatuses.Loading:
                    LoadFailedMessage.Visibility = Visibility.Collapsed;
                    break;
                case CouponViewStatuses.LoadFail:
                    LoadFailedMessage.Visibility = Visibility.Visible;
                    break;
                default:
                    LoadFailedMessage.Visibility = Visibility.Collapsed;
                    break;
            }
        }
    }
}
