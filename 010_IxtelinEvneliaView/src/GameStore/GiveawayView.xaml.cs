/*
 * Hosts a giveaway web page in a Chromium browser and exposes two objects to its scripts, one of
 * which lets the page ask for the promotions page. The VMGiveAway in DataContext is told when the
 * view loads and unloads. That model sets Status, and the load-failure message is visible only for
 * Failed. The browser is disposed on Unloaded.
 */
using CefSharp.Wpf;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.View.Commons;
using Ixtelin.Evnelia.ViewModel.GameStore;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class GiveAwayView : UserControl, IGiveawayView
    {
        #region Variables

        GiveawayPageStatuses _status;
        #endregion
        
        public GiveAwayView()
        {
            InitializeComponent();

            CortexGiveawayJsObject jsobj = new CortexGiveawayJsObject(this);
            // Both objects are registered in the constructor, before the browser shows the page,
            // under the names its scripts use.
            WebBrowser.RegisterJsObject("CortexGiveawayJsObject", jsobj, true);
            WebBrowser.RegisterJsObject("IxtelinCortexOutBrowser", new IxtelinCortexOutBrowser(), true);
        }

        public ChromiumWebBrowser Browser { get { return WebBrowser; } }

        public GiveawayPageStatuses Status
        {
            get { return this._status; }
            set
            {
                // Only real changes reach SetViewStatus.
                if (this._status == value)
                    return;

                this._status = value;
                SetViewStatus(value);
            }
        }

        #region Event

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            VMGiveAway viewModel = this.DataContext as VMGiveAway;
            if (viewModel != null)
            {
                viewModel.ViewLoaded(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            VMGiveAway viewModel = this.DataContext as VMGiveAway;
            if (viewModel != null)
            {
                viewModel.ViewUnloaded();
            }
            // The IsDisposed check stops a second Unloaded from disposing the browser again.
            if (!this.WebBrowser.IsDisposed)
            {
                this.WebBrowser.Dispose();
            }
        }

        #endregion

        #region Setup Status

        private void SetViewStatus(GiveawayPageStatuses status)
        {
            switch (status)
            {
                case GiveawayPageStatuses.Initialized:
                    this.LoadFailedMessage.Visibility = Visibility.Collapsed;
                    break;
                case GiveawayPageStatuses.Failed:
                    this.LoadFailedMessage.Visibility = System.Windows.Visibility.Visible;
                    break;
                case GiveawayPageStatuses.NotInitialized:
                default:
                    this.LoadFailedMessage.Visibility = Visibility.Collapsed;
                    break;
            }        
        }

        #endregion

    }


    /// <summary>
    /// Object used for javascript and csharp communication
    /// </summary>
    public class CortexGiveawayJsObject
    {
        /// <summary>
        /// Holds the view that created this object; its dispatcher and IsLoaded state decide
        /// whether a script call runs.
        /// </summary>
        GiveAwayView _view = null;

        public CortexGiveawayJsObject(GiveAwayView view)
        {
            this._view = view;
        }

        /// <summary>
        /// May be called from a non-UI thread, so the work is marshalled onto the view's
        /// dispatcher. Exceptions are logged instead of being returned to the script.
        /// </summary>
        public void NavigateToExclusives()
        {
            try {
                var view = _view;
                if (view == null)
                    return;

                if (!view.Dispatcher.CheckAccess())
                { 
                    view.Dispatcher.Invoke(NavigateToExclusivesInner);
                }
                else
                {
                    NavigateToExclusivesInner();
                }
            }
            catch(Exception ex)
            {
                Ixtelin.Evnelia.Services.UtilityHelper.PrintLog(string.Format("[CortexGiveawayJsObject] NavigateToExclusives failed.\r\n{0}", ex));
            }
        }

        #region Inner

        private void NavigateToExclusivesInner()
        {
            try
            {                
                GiveAwayView view = _view;
                // Calls that arrive after the view has left the visual tree are ignored.
                if (view == null || !view.IsLoaded)
                    return;

                ViewModel.GameStore.GameStoreController.NavigateToView(new Ixtelin.Evnelia.ViewModel.GameStore.VMAllPromotions(), true);
            }
            catch (Exception ex)
            {
                Ixtelin.Evnelia.Services.UtilityHelper.PrintLog(string.Format("[CortexGiveawayJsObject] NavigateToExclusivesInner failed.\r\n{0}", ex));
            }
        }

        #endregion
    }

}
