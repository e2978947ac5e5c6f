/*
 * Serves as the shared view-model base for game price-comparison screens. It holds the current
 * game (GameEx) and its deals list, and exposes relay commands that are created on first use:
 * buying, adding to and removing from the wishlist, deal alerts and price feedback, sharing,
 * copying links and coupon codes, grabbing coupons, and opening the game detail view. Commands
 * read the game field, and per-deal commands also take a DealEx parameter. The overridden loading
 * flags re-query the wishlist commands on each change. The isAdding, isRemoving and IsGettingCode
 * flags block repeated clicks while a server call is awaited. Server results are interpreted
 * through GameStoreController.HandleResponse.
 */
using Ninject;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services.GameStore;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Windows;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Several Execute handlers dereference game.SourceGame, so Game must hold a game with a
    /// SourceGame before those commands run.
    /// </summary>
    public class BaseVMComparePrice : BaseVMLoading
    {
        /// <summary>
        /// Client passed in by the constructor; the wishlist and coupon requests in this class go
        /// through ViewModelLocator.GameStoreClientEx instead.
        /// </summary>
        protected Ixtelin.Evnelia.Services.GameStore.IGameStoreClientEx server;

        public BaseVMComparePrice(Ixtelin.Evnelia.Services.GameStore.IGameStoreClientEx server)
        {
            this.server = server;
        }

        private bool isloading = false;
        /// <summary>
        /// Overrides the base flag with its own backing field, so the base getter's design-mode
        /// shortcut does not apply here. Base helpers such as SetLoading still reach this setter
        /// through the virtual call.
        /// </summary>
        public override bool IsLoading
        {
            get { return isloading; }
            protected set
            {
                if (isloading == value)
                {
                    return;
                }
                RaisePropertyChanging(BaseVMLoading.IsLoadingPropertyName);
                isloading = value;
                RaisePropertyChanged(BaseVMLoading.IsLoadingPropertyName);

                // The add and remove wishlist CanExecute checks read IsLoading, so both commands
                // are re-queried. The null checks skip commands whose property getter has not
                // created them yet.
                if (addToWishlistCommand != null)
                {
                    addToWishlistCommand.RaiseCanExecuteChanged();
                }
                if (removeFromWishlistCommand != null)
                {
                    removeFromWishlistCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private bool isLoadingNext = false;
        /// <summary>
        /// Same pattern as IsLoading: CanExecuteAddToWishlistCommand reads this flag, so the
        /// wishlist commands are re-queried when it changes.
        /// </summary>
        public override bool IsLoadingNext
        {
            get { return isLoadingNext; }
            protected set
            {
                if (isLoadingNext == value)
                {
                    return;
                }
                RaisePropertyChanging(BaseVMLoading.IsLoadingNextPropertyName);
                isLoadingNext = value;
                RaisePropertyChanged(BaseVMLoading.IsLoadingNextPropertyName);

                if (addToWishlistCommand != null)
                {
                    addToWishlistCommand.RaiseCanExecuteChanged();
                }
                if (removeFromWishlistCommand != null)
                {
                    removeFromWishlistCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public const string GamePropertyName = "Game";
        private GameEx game = null;
        /// <summary>
        /// The setter is protected, so only this class and subclasses choose the game. Assigning
        /// the same reference again raises no notifications.
        /// </summary>
        public GameEx Game
        {
            get { return game; }
            protected set
            {
                if (game == value)
                {
                    return;
                }
                RaisePropertyChanging(GamePropertyName);
                game = value;
                RaisePropertyChanged(GamePropertyName);
            }
        }

        public const string BestDealPropertyName = "BestDeal";
        /// <summary>
        /// Derived on each read from the source game rather than stored, and null when either Game
        /// or its SourceGame is missing.
        /// </summary>
        public Deal BestDeal
        {
            get
            {
                if (game == null || game.SourceGame == null)
                {
                    return null;
                }
                return game.SourceGame.BestDeal;
            }
        }

        public const string DealsPropertyName = "Deals";
        /// <summary>
        /// Starts as an empty collection, so bindings see a list before any deals load. Replacing
        /// the whole collection raises Changing/Changed; edits to its items rely on the
        /// collection's own notifications.
        /// </summary>
        private ObservableCollection<DealEx> deals = new ObservableCollection<DealEx>();
        public ObservableCollection<DealEx> Deals
        {
            get { return deals; }
            set
            {
                if (deals == value)
                {
                    return;
                }
                RaisePropertyChanging(DealsPropertyName);
                deals = value;
                RaisePropertyChanged(DealsPropertyName);
            }
        }

        public const string IsShowErrMessagePropertyName = "IsShowErrMessage";
        private bool isShowErrorMessage = false;
        public bool IsShowErrMessage
        {
            get { return isShowErrorMessage; }
            set
            {
                if (isShowErrorMessage == value) { return; }
                this.RaisePropertyChanging(IsShowErrMessagePropertyName);
                isShowErrorMessage = value;
                this.RaisePropertyChanged(IsShowErrMessagePropertyName);
            }

        }

        public const string ErrorMessagePropertyName = "ErrorMessage";
        private string errorMessage = null;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                if (errorMessage == value)
                {
                    return;
                }
                RaisePropertyChanging(ErrorMessagePropertyName);
                errorMessage = value;
                RaisePropertyChanged(ErrorMessagePropertyName);
            }
        }

        #region BuyCommand

        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> buyCommand;
        /// <summary>
        /// Created on first access and cached in the field; every command property below follows
        /// the same pattern.
        /// </summary>
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> BuyCommand
        {
            get
            {
                return buyCommand
                    ?? (buyCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx>(ExecuteBuyCommand, CanExecuteBuyCommand));
            }
        }

        /// <summary>
        /// Returns without action when the deal has no source deal or buy URI. Otherwise it sends
        /// the analytics hit without awaiting it, opens the buy URI through Process.Start, and
        /// records the navigation in the deals detect module. Any exception from these steps is
        /// logged with the URI and not rethrown. A null deal would throw before the try, which
        /// CanExecuteBuyCommand prevents.
        /// </summary>
        protected virtual void ExecuteBuyCommand(DealEx deal)
        {
            if (deal.SourceDeal == null || deal.SourceDeal.BuyUri == null)
            {
                return;
            }
            Uri uri = deal.SourceDeal.BuyUri;
            try
            {
                // Not awaited: the async void method finishes on its own and handles its own
                // failures.
                SendOpenStoreToGoogleAnalytics(game.SourceGame.Name, deal.SourceDeal.Distributor.ToString());
                //Stat it
                IDealsDetectModule detecting = DCSService.GetDetectModule<IDealsDetectModule>();
                Process.Start(uri.ToString());
                // Runs after Process.Start, so a failed browser launch skips this record and goes
                // straight to the catch.
                detecting.NavigateToBuyPage(game.SourceGame.Name, deal.SourceDeal.Distributor.ToString(), deal.SourceDeal.BuyUri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("打开url：{0}异常  {1}", uri, ex));
            }
        }

        protected virtual bool CanExecuteBuyCommand(DealEx deal)
        {
            return deal != null;
        }

        /// <summary>
        /// async void lets the buy flow continue without waiting for the hit. An exception escaping
        /// an async void method is rethrown on the synchronization context rather than reaching the
        /// caller, so this try/catch is what contains a failed hit.
        /// </summary>
        private async void SendOpenStoreToGoogleAnalytics(string gameName, string platform)
        {
            try
            {
                await IxtelinCortex.GoogleAnalytics.CortexGAHitsTracker.Instance.SendOpenStoreForPurchaseHitAsync(gameName, platform);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("BaseVMComparePrice SendOpenStoreToGoogleAnalytics failed.\r\n{0}", ex));
            }
        }

        #endregion

        #region AddToWishlistCommand
        /// <summary>
        /// True while an add request is in flight; CanExecuteAddToWishlistCommand reads it to
        /// disable the command.
        /// </summary>
        private bool isAdding = false;
        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand addToWishlistCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand AddToWishlistCommand
        {
            get
            {
                return addToWishlistCommand
                    ?? (addToWishlistCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand(ExecuteAddToWishlistCommand, CanExecuteAddToWishlistCommand));
            }
        }

        /// <summary>
        /// Runs the offline check first, so nothing changes when offline. It then shows the
        /// notification prompt on the first add, sends AddWishAsync, and sets game.IsInWishlist
        /// from the outcome. On success it also records the add in the detect module.
        /// </summary>
        private async void ExecuteAddToWishlistCommand()
        {
            if (GameStoreController.CheckIsOffline(true))
            {
                return;
            }
            // Set before the awaits below and pushed to the command, so a second click during the
            // prompt, save or request is refused.
            isAdding = true;
            if (addToWishlistCommand != null)
            {
                addToWishlistCommand.RaiseCanExecuteChanged();
            }

            var vmThirdpartWishlistSyncVM = ViewModelLocator.GameStoreThirdpartWishlistSyncVM;
            var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            // Entered only while the user config says the wishlist notification has not been shown
            // yet. The subscription dialog is shown only if notifications are not already enabled
            // in the wishlist sync view model.
            if (userConfig != null && !userConfig.IsShowWishlistNotification)
            {
                if (!vmThirdpartWishlistSyncVM.IsEnableWishlistNotification)
                {
                    ViewModelLocator.MainWindowVM.ShowModalWindow(new VMWishlistNotificationSubscription());
                }
                try
                {
                    // The in-memory flag is set before the save, so a failed save is only logged
                    // and the add continues.
                    userConfig.IsShowWishlistNotification = true;
                    await ConfigService.SaveUserConfigAsync(userConfig);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMRecommended] ExecuteAddToWishlistCommand SaveUserConfigAsync failed.\r\n{0}", ex));
                }
            }
            var client = ViewModelLocator.GameStoreClientEx;
            // Starts from an empty response so that, when AddWishAsync throws, the catch can mark
            // it as Exception and HandleResponse still receives an object to report.
            IGameStoreResponse response = new GameStoreResponse();
            try
            {
                response = await client.AddWishAsync(game.SourceGame.ID);
            }
            catch (Exception ex)
            {
                response.Description = ex.ToString();
                response.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [BaseVMComparePrice] AddWishAsync failed.\r\n{0}", ex));
            }

            // A true result from HandleResponse is treated as a failed add and leaves the game out
            // of the wishlist; false marks it as added.
            if (GameStoreController.HandleResponse(response, "AddWish失败", true))
            {
                game.IsInWishlist = false;
            }
            else
            {
                game.IsInWishlist = true;

                // The detect-module record is best effort; its failure is logged and does not
                // change the wishlist state.
                if (Game != null && Game.SourceGame != null)
                {
                    try
                    {
                        IDealsDetectModule detecting = DCSService.GetDetectModule<IDealsDetectModule>();
                        detecting.AddToWishlist(Game.SourceGame.Name);
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(string.Format("[BaseVMComparePrice] ExecuteAddToWishlistCommand collect bigdata failed.\r\n{0}", ex));
                    }
                }
            }

            // Cleared after the response is handled so the command can run again. The early
            // offline return happens before isAdding is set, so it needs no reset.
            isAdding = false;
            if (addToWishlistCommand != null)
            {
                addToWishlistCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Refuses while an add is in flight or while either loading flag is set; the loading
        /// setters above re-query this check.
        /// </summary>
        private bool CanExecuteAddToWishlistCommand()
        {
            return !isAdding && !IsLoading && !IsLoadingNext;
        }
        #endregion AddToWishlistCommand

        #region RemoveFromWishlistCommand
        private bool isRemoving = false;
        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand removeFromWishlistCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand RemoveFromWishlistCommand
        {
            get
            {
                return removeFromWishlistCommand
                    ?? (removeFromWishlistCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand(ExecuteRemoveFromWishlistCommand, CanExecuteRemoveFromWishlistCommand));
            }
        }

        /// <summary>
        /// Follows the add flow without the notification prompt. isRemoving is set while
        /// RemoveWishAsync runs, and a true HandleResponse result is treated as failure, which sets
        /// IsInWishlist back to true.
        /// </summary>
        private async void ExecuteRemoveFromWishlistCommand()
        {
            if (GameStoreController.CheckIsOffline(true))
            {
                return;
            }
            isRemoving = true;
            if (removeFromWishlistCommand != null)
            {
                removeFromWishlistCommand.RaiseCanExecuteChanged();
            }

            var client = ViewModelLocator.GameStoreClientEx;
            IGameStoreResponse response = new GameStoreResponse();
            try
            {
                response = await client.RemoveWishAsync(game.SourceGame.ID);
            }
            catch (Exception ex)
            {
                response.Description = ex.ToString();
                response.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [BaseVMComparePrice] RemoveWishAsync failed.\r\n{0}", ex));
            }
            if (GameStoreController.HandleResponse(response, "RemoveWish失败", true))
            {
                game.IsInWishlist = true;
            }
            else
            {
                game.IsInWishlist = false;

                if (Game != null && Game.SourceGame != null)
                {
                    try
                    {
                        IDealsDetectModule detecting = DCSService.GetDetectModule<IDealsDetectModule>();
                        detecting.RemoveFromWishlist(Game.SourceGame.Name);
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(string.Format("[BaseVMComparePrice] ExecuteRemoveFormWishlistCommand collect bigdata failed.\r\n{0}", ex));
                    }
                }
            }

            isRemoving = false;
            if (removeFromWishlistCommand != null)
            {
                removeFromWishlistCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Refuses while a remove is in flight or while IsLoading is set; IsLoadingNext is not read
        /// here.
        /// </summary>
        private bool CanExecuteRemoveFromWishlistCommand()
        {
            return !isRemoving && !IsLoading;
        }
        #endregion RemoveFromWishlistCommand

        #region DealsAlertCommand
        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> dealsAlertCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> DealsAlertCommand
        {
            get
            {
                return dealsAlertCommand
                    ?? (dealsAlertCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx>(ExecuteDealsAlertCommand, CanExecuteDealsAlertCommand));
            }
        }

        /// <summary>
        /// Resolves a VMDealsAlert from the Ninject kernel, initialises it with the game's source
        /// and the chosen deal's source, and shows it as a modal window.
        /// CanExecuteDealsAlertCommand has already checked that game, deal and SourceDeal are set.
        /// </summary>
        private void ExecuteDealsAlertCommand(DealEx deal)
        {
            if (GameStoreController.CheckIsOffline(true))
            {
                return;
            }
            VMDealsAlert m = KernelLoader.Kernel.Get<VMDealsAlert>();
            m.Initlize(game.SourceGame, deal.SourceDeal);
            ViewModelLocator.MainWindowVM.ShowModalWindow(m);
        }

        private bool CanExecuteDealsAlertCommand(DealEx deal)
        {
            return game != null && !IsLoading && deal != null && deal.SourceDeal != null;
        }
        #endregion

        #region PriceFeedbackCommand
        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand priceFeedbackCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand PriceFeedbackCommand
        {
            get
            {
                return priceFeedbackCommand
                    ?? (priceFeedbackCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand(ExecutePriceFeedbackCommand, CanExecutePriceFeedbackCommand));
            }
        }

        /// <summary>
        /// Opens the same VMDealsAlert dialog as DealsAlertCommand, but passes a null deal, so the
        /// dialog refers to the game only.
        /// </summary>
        private void ExecutePriceFeedbackCommand()
        {
            if (GameStoreController.CheckIsOffline(true))
            {
                return;
            }
            VMDealsAlert m = KernelLoader.Kernel.Get<VMDealsAlert>();
            m.Initlize(game.SourceGame, null);
            ViewModelLocator.MainWindowVM.ShowModalWindow(m);
        }

        private bool CanExecutePriceFeedbackCommand()
        {
            return game != null && !IsLoading;
        }
        #endregion
        #region FacebookShareCommand
        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand facebookShareCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand FacebookShareCommand
        {
            get
            {
                return facebookShareCommand
                    ?? (facebookShareCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand(ExecuteFacebookShareCommand, CanExecuteFacebookShareCommand));
            }
        }

        /// <summary>
        /// Builds the sharer URL with the game's original URI as its u parameter and opens it
        /// through Process.Start. The share is recorded only after the launch succeeds. A launch
        /// failure is passed to HandleResponse as a null response with the exception text.
        /// </summary>
        protected virtual void ExecuteFacebookShareCommand()
        {
            string uri = string.Format("https://www.facebook.com/sharer.php?u={0}", game.SourceGame.OriginalUri);
            try
            {
                Process.Start(uri);
                if (Game != null && Game.SourceGame != null)
                {
                    IDealsDetectModule detecting = DCSService.GetDetectModule<IDealsDetectModule>();
                    detecting.Share(Game.SourceGame.Name, SharingSocialNetworks.Facebook);
                }
            }
            catch (Exception ex)
            {
                GameStoreController.HandleResponse(null, "Open Browser Failed" + ex, false);
            }
        }

        protected virtual bool CanExecuteFacebookShareCommand()
        {
            return game != null;
        }
        #endregion

        #region TwitterShareCommand
        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand twitterShareCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand TwitterShareCommand
        {
            get
            {
                return twitterShareCommand
                    ?? (twitterShareCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand(ExecuteTwitterShareCommand, CanExecuteTwitterShareCommand));
            }
        }

        protected virtual void ExecuteTwitterShareCommand()
        {
            var text = string.Format("I found {0} on Ixtelin Cortex Deals, check out where to get it!", game.SourceGame.Name);
            if (game.SourceGame.BestDeal != null && game.SourceGame.BestDeal.Discount != 0)
            {
                text = string.Format("I found {0} {1:f0}% off on Ixtelin Cortex Deals, check out where to get it!", game.SourceGame.Name, game.SourceGame.BestDeal.Discount);
            }

            // The text is URL-encoded with HttpUtility, so its spaces and the % sign become
            // %20-style escapes and cannot break the query string.
            string uri = string.Format("https://twitter.com/intent/tweet?url={0}&text={1}",
                game.SourceGame.OriginalUri, HttpUtility.UrlEncode(text));
            try
            {
                Process.Start(uri);
                if (Game != null && Game.SourceGame != null)
                {
                    IDealsDetectModule detecting = DCSService.GetDetectModule<IDealsDetectModule>();
                    detecting.Share(Game.SourceGame.Name, SharingSocialNetworks.Twitter);
                }
            }
            catch (Exception ex)
            {
                GameStoreController.HandleResponse(null, "Open Browser Failed" + ex, true);
            }
        }

        protected virtual bool CanExecuteTwitterShareCommand()
        {
            return game != null;
        }
        #endregion

        #region CopyLinkCommand
        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand copyLinkCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand CopyLinkCommand
        {
            get
            {
                return copyLinkCommand
                    ?? (copyLinkCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand(ExecuteCopyLinkCommand, CanExecuteCopyLinkCommand));
            }
        }

        /// <summary>
        /// Clipboard.SetText can throw when another process holds the clipboard; such failures are
        /// logged and not shown to the user.
        /// </summary>
        private void ExecuteCopyLinkCommand()
        {
            try
            {
                Clipboard.SetText(game.SourceGame.OriginalUri.ToString());
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(ex.ToString());
            }
        }

        private bool CanExecuteCopyLinkCommand()
        {
            return game != null && game.SourceGame != null;
        }
        #endregion

        #region GrabCouponCommand
        public const string IsGettingCodePropertyName = "IsGettingCode";

        /// <summary>
        /// True while GetCouponAsync is awaited. CanExecuteGrabCouponCommand checks it for every
        /// deal, not only the one being fetched.
        /// </summary>
        private bool _isGettingCode = false;

        public bool IsGettingCode
        {
            get { return _isGettingCode; }
            set
            {
                if (_isGettingCode == value)
                {
                    return;
                }
                _isGettingCode = value;
                this.RaisePropertyChanged(IsGettingCodePropertyName);
            }
        }

        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> grabCouponCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> GrabCouponCommand
        {
            get
            {
                return grabCouponCommand
                    ?? (grabCouponCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx>(ExecuteGrabCouponCommand, CanExecuteGrabCouponCommand));
            }
        }

        /// <summary>
        /// A NeedShareEmail coupon that has not been grabbed first shows a VMCouponSecurity dialog
        /// and fetches only if the user agrees. Every other case goes straight to GetCoupon, which
        /// for an already grabbed coupon just reopens the code dialog.
        /// </summary>
        private void ExecuteGrabCouponCommand(DealEx deal)
        {

            if (!deal.HasGrabbedCoupon && deal.SourceDeal.CouponType == OldCouponTypes.NeedShareEmail)
            {
                VMCouponSecurity m = new VMCouponSecurity();
                m.Deal = deal;

                m.CloseEvent += Security_CloseEvent;
                ViewModelLocator.MainWindowVM.ShowModalWindow(m);
            }
            else
            {
                GetCoupon(deal);
            }
        }

        private bool CanExecuteGrabCouponCommand(DealEx deal)
        {
            return !(_isGettingCode) && deal != null && deal.SourceDeal != null;
        }

        private void RaiseGrabCouponCommandCanExecute()
        {
            if (grabCouponCommand != null)
            {
                grabCouponCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Unsubscribes first so this dialog's close event stops calling back into the view model.
        /// The dialog's Deal property carries the deal across the modal.
        /// </summary>
        void Security_CloseEvent(object sender, VMCouponSecurityCloseEventArgs e)
        {
            VMCouponSecurity m = sender as VMCouponSecurity;
            m.CloseEvent -= Security_CloseEvent;

            if (e.IsAgree)
            {
                GetCoupon(m.Deal);
            }
        }

        /// <summary>
        /// Fetches a code only when the deal has none yet; otherwise it goes straight to showing
        /// the stored code. IsGettingCode is set for the fetch and cleared in the finally block,
        /// which also runs on the early return after a failure tip.
        /// </summary>
        private async void GetCoupon(DealEx deal)
        {

            if (!deal.HasGrabbedCoupon)
            {
                IsGettingCode = true;
                RaiseGrabCouponCommandCanExecute();
                try
                {
                    var client = ViewModelLocator.GameStoreClientEx;
                    // Same empty-response default as the wishlist calls, so a thrown
                    // GetCouponAsync still yields a response with Exception status for
                    // HandleResponse.
                    IGameStoreResponse<CouponResult> response = new GameStoreResponse<CouponResult>();
                    try
                    {
                        response = await client.GetCouponAsync(deal.SourceDeal.CouponID);
                    }
                    catch (Exception ex)
                    {
                        response.Description = ex.ToString();
                        response.Status = GameStoreResponseStatuses.Exception;
                        UtilityHelper.PrintLog(string.Format("[BaseVMComparePrice] [GetCoupon] GetCouponAsync failed.\r\n{0}", ex));
                    }

                    // A false result from HandleResponse means success here. The returned code,
                    // remaining count and close time are copied into the source deal, and the deal
                    // is marked grabbed; a remaining count of 0 also calls CheckSoldOut.
                    if (!GameStoreController.HandleResponse(response, "GrabCoupon Failed"))
                    {
                        deal.SourceDeal.CouponCode = response.Data.CouponCode;
                        deal.SourceDeal.RemainingCouponCount = response.Data.RemainingCouponCount;
                        deal.SourceDeal.CouponCloseTime = response.Data.CouponCloseTime;
                        deal.HasGrabbedCoupon = true;
                        if (response.Data.RemainingCouponCount == 0)
                        {
                            deal.CheckSoldOut();
                        }

                        // When the grabbed coupon is the best deal's coupon or the game's
                        // promotion coupon, the same values are copied into the source game's
                        // BestDeal, and the grabbed state is copied into game.BestDeal. This keeps
                        // both views of that deal in agreement with the list entry.
                        if (Game.SourceGame != null &&
                            Game.SourceGame.BestDeal != null &&
                            (Game.SourceGame.BestDeal.CouponID == deal.SourceDeal.CouponID || Game.SourceGame.PromotionOldCouponID == deal.SourceDeal.CouponID))
                        {
                            //更新bestdeal
                            var updatedDeal = game.SourceGame.BestDeal;
                            updatedDeal.CouponCode = deal.SourceDeal.CouponCode;
                            updatedDeal.RemainingCouponCount = deal.SourceDeal.RemainingCouponCount;
                            updatedDeal.CouponCloseTime = deal.SourceDeal.CouponCloseTime;
                            //更新优惠列表
                            if (game.BestDeal != null)
                            {
                                game.BestDeal.HasGrabbedCoupon = deal.HasGrabbedCoupon;//更新bestdealex Hasgrabbed
                                if (deal.SourceDeal.RemainingCouponCount == 0)
                                {
                                    game.BestDeal.CheckSoldOut();
                                }
                            }
                        }

                    }
                    else
                    {
                        // The argument is a resource key for the failure tip. The return skips the
                        // code dialog, and finally still resets IsGettingCode.
                        GameStoreController.ShowTipDialog("GameStore_GetCouponCodeFailed_normal", true);
                        return;
                    }

                }
                finally
                {
                    IsGettingCode = false;
                    RaiseGrabCouponCommandCanExecute();
                }

            }

            // Reached after a successful fetch or when the coupon was already grabbed; shows the
            // stored code, its instruction and the total coupon count.
            VMGetOldCoupon vMGetCoupon = new VMGetOldCoupon();
            vMGetCoupon.Code = deal.SourceDeal.CouponCode;
            vMGetCoupon.Instruction = deal.SourceDeal.CouponInstruction;
            vMGetCoupon.TotalCodeCount = deal.SourceDeal.TotalCouponCount;
            ViewModelLocator.MainWindowVM.ShowModalWindow(vMGetCoupon);
        }



        #endregion GrabCouponCommand

        #region CopyCouponCommand

        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> copyCouponCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx> CopyCouponCommand
        {
            get
            {
                return copyCouponCommand
                    ?? (copyCouponCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand<DealEx>(ExecuteCopyCouponCommand, CanExecuteCopyCouponCommand));
            }
        }

        /// <summary>
        /// A missing SourceDeal or a null code throws inside the try and lands in the empty catch,
        /// so the command then does nothing without any log or message.
        /// </summary>
        private void ExecuteCopyCouponCommand(DealEx dealEx)
        {
            try
            {
                Clipboard.SetText(dealEx.SourceDeal.CouponCode);
            }
            catch (Exception)
            {
            }
        }

        private bool CanExecuteCopyCouponCommand(DealEx dealEx)
        {
            return dealEx != null;
        }

        #endregion CopyCouponCommand

        #region ViewDetailCommand

        private Ixtelin.WPF.Library.MVVM.Command.RelayCommand viewDetailCommand;
        public Ixtelin.WPF.Library.MVVM.Command.RelayCommand ViewDetailCommand
        {
            get
            {
                return viewDetailCommand
                    ?? (viewDetailCommand = new Ixtelin.WPF.Library.MVVM.Command.RelayCommand(ExecuteViewDetailCommand, CanExecuteViewDetailCommand));
            }
        }

        /// <summary>
        /// Time of the last detail-open attempt. It starts at DateTime.MinValue, so the first open
        /// is allowed.
        /// </summary>
        private DateTime lastOpenTime;
        /// <summary>
        /// Stamps lastOpenTime before the offline check, so even an offline attempt starts the 300
        /// ms window. It then resolves a VMGameDetail, initialises it with the current Game and
        /// navigates to it.
        /// </summary>
        protected void ExecuteViewDetailCommand()
        {
            lastOpenTime = DateTime.Now;
            if (GameStoreController.CheckIsOffline(true))
            {
                return;
            }

            VMGameDetail vMGameDetail = KernelLoader.Kernel.Get<VMGameDetail>();
            vMGameDetail.Initlize(Game, false, null);
            GameStoreController.NavigateToView(vMGameDetail, false);
        }

        /// <summary>
        /// Debounce for double clicks: a second open 120 ms after the last is refused, while one at
        /// 301 ms is allowed.
        /// </summary>
        protected bool CanExecuteViewDetailCommand()
        {
            return DateTime.Now - lastOpenTime > TimeSpan.FromMilliseconds(300);
        }

        #endregion ViewDetailCommand
    }
}
