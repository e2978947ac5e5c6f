/*
 * Shows a giveaway page in a browser control and reports its state to the view. ViewLoaded hooks
 * the browser's load events and navigates to the address given at construction, and ViewUnloaded
 * unhooks them and forgets the view. Status starts as NotInitialized, becomes Initialized when a
 * frame starts loading, and becomes Failed on a load error or an empty address.
 */
using System;
using CefSharp;
using CefSharp.Wpf;
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public enum GiveawayPageStatuses
    {
        NotInitialized,
        Initialized,
        Failed
    }

    /// <summary>
    /// The giveaway page in its browser.
    /// </summary>
    public interface IGiveawayView
    {
        ChromiumWebBrowser Browser { get; }

        GiveawayPageStatuses Status { get; set; }
    }

    /// <summary>
    /// A giveaway's dashboard page (its address from the deal), shown in the store's browser page.
    /// </summary>
    public class VMGiveAway : BaseViewModel
    {
        private readonly string _url;
        private IGiveawayView _view;

        public VMGiveAway(string url)
        {
            _url = url;
        }

        public string Url
        {
            get { return _url; }
        }

        public void ViewLoaded(IGiveawayView view)
        {
            _view = view;
            // A null view is stored as no view, so later events change nothing.
            if (view == null)
                return;

            view.Status = GiveawayPageStatuses.NotInitialized;
            // With no address the page fails at once, and no handlers are attached.
            if (string.IsNullOrEmpty(_url))
            {
                view.Status = GiveawayPageStatuses.Failed;
                return;
            }

            view.Browser.FrameLoadStart += Browser_FrameLoadStart;
            view.Browser.LoadError += Browser_LoadError;
            // The address is set after the handlers are attached so the first load events are
            // caught.
            view.Browser.Address = _url;
        }

        public void ViewUnloaded()
        {
            IGiveawayView view = _view;
            // Cleared before unhooking, so an event that arrives meanwhile finds no view in
            // SetStatus.
            _view = null;
            if (view == null)
                return;

            view.Browser.FrameLoadStart -= Browser_FrameLoadStart;
            view.Browser.LoadError -= Browser_LoadError;
        }

        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            SetStatus(GiveawayPageStatuses.Initialized);
        }

        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // A load that Cef reports as aborted is not treated as a failure.
            if (e.ErrorCode != CefErrorCode.Aborted)
                SetStatus(GiveawayPageStatuses.Failed);
        }

        private void SetStatus(GiveawayPageStatuses status)
        {
            IGiveawayView view = _view;
            // Browser events arrive off the WPF thread, so the status is set through the UI
            // dispatcher; the view is captured now, so a status posted just before unload still
            // reaches it.
            if (view != null)
                Ixtelin.WPF.Library.MVVM.Threading.DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => view.Status = status));
        }
    }
}
