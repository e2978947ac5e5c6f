using System;
using System.Collections.Generic;
using System.Linq;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// What the store pages share: moving between pages (GameStoreNavigationView listens on NavigateToViewToken),
    /// telling the user about a failed call or a lost network, the filter items of the enums, and wrapping the store's
    /// games and deals into the view models the pages show.
    /// </summary>
    public static class GameStoreController
    {
        public const string NavigateToViewToken = "NavigateToViewToken";

        public static void NavigateToView(object viewModel, bool isBack = false)
        {
            if (viewModel == null)
                return;

            Messenger.Default.Send(new GameStoreNavigationRequest { Target = viewModel, IsBack = isBack }, NavigateToViewToken);
        }

        /// <summary>Returns true when the call failed; the failure is logged and, when showTip, told to the user.</summary>
        public static bool HandleResponse(IGameStoreResponse response, string message, bool showTip = true)
        {
            if (response != null && response.Status == GameStoreResponseStatuses.Success)
                return false;

            GameStoreResponseStatuses status = response == null ? GameStoreResponseStatuses.Exception : response.Status;
            UtilityHelper.PrintLog(string.Format("[GameStore] {0}, status: {1}, description: {2}", message, status, response == null ? null : response.Description));

            if (showTip && status != GameStoreResponseStatuses.Cancel)
                ShowTipDialog(GetErrorMessageKey(status));

            return true;
        }

        public static string GetErrorMessageKey(GameStoreResponseStatuses status)
        {
            switch (status)
            {
                case GameStoreResponseStatuses.TimeOut:
                case GameStoreResponseStatuses.HttpError:
                    return "VR_FailedToInitialize";
                default:
                    return "GameStore_ResponseStatus_" + status;
            }
        }

        public static string GetErrorMessage(GameStoreResponseStatuses status)
        {
            string key = GetErrorMessageKey(status);
            string text = UtilityHelper.GetStringResources(key);
            return string.IsNullOrEmpty(text) ? key : text;
        }

        /// <summary>True when there is no network; when whenOffNoticeUser, the user is told so.</summary>
        public static bool CheckIsOffline(bool whenOffNoticeUser = false)
        {
            var appBarVM = DataRepository.Default.ContainsKey("AppBarVM") ? DataRepository.Default["AppBarVM"] as VMApplicationBar : null;
            bool isOffline = appBarVM != null && appBarVM.NetworkStatus == NetworkStatus.Offline;

            if (isOffline && whenOffNoticeUser)
                ShowTipDialog("OfflineNetworkOperateTip");

            return isOffline;
        }

        /// <summary>Shows a message: a string resource key, or the text itself when no resource has that key.</summary>
        public static void ShowTipDialog(string key, bool isKey = true, Action onClosed = null)
        {
            string content = isKey ? UtilityHelper.GetStringResources(key) : null;

            VMDialogWindow dialog = ViewModelLocator.DialogWindowVM;
            dialog.Caption = UtilityHelper.GetStringResources("InformationTitle");
            dialog.Content = string.IsNullOrEmpty(content) ? key : content;
            if (onClosed != null)
            {
                EventHandler<DialogWindowClosedEventArgs> handler = null;
                handler = (s, e) =>
                {
                    dialog.Closed -= handler;
                    onClosed();
                };
                dialog.Closed += handler;
            }
            dialog.Show();
        }

        /// <summary>A filter item for an enum member: the member's name as key, its text from the resources.</summary>
        public static EnumItem GenreEnumItem(string key, Type type)
        {
            string text = UtilityHelper.GetStringResources(string.Format("{0}.{1}", type.FullName, key));
            return new EnumItem
            {
                Key = key,
                Value = string.IsNullOrEmpty(text) ? key : text,
                SourceObject = Enum.Parse(type, key)
            };
        }

        /// <summary>A filter item for each member of the enum (leaving out None, unless withNone is false and it is all there is).</summary>
        public static List<EnumItem> GeneralData(Type type, bool skipNone)
        {
            return Enum.GetNames(type)
                .Where(name => !skipNone || name != "None")
                .Select(name => GenreEnumItem(name, type))
                .ToList();
        }

        public static GameEx Transform(Game game, bool isShowPercent = true)
        {
            if (game == null)
                return null;

            Deal bestDeal = game.BestDeal;
            var gameEx = new GameEx
            {
                SourceGame = game,
                IsShowPercent = isShowPercent,
                BestDeal = Transform(bestDeal),
                IsInWishlist = game.IsInWishlist,
                IsHumbleBundle = game.HumbleBundleGameCount > 0,
                IsShowPreOrder = !game.IsReleased,
                IsValid = !game.IsUnshelved,
                Description = game.Description,
                HasPromotionTime = game.PromotionTime.HasValue,
                HasDiscount = bestDeal != null && bestDeal.Discount > 0,
                HasCoupon = bestDeal != null && bestDeal.CouponID > 0
            };
            return gameEx;
        }

        /// <summary>
        /// A game's deals as its price list shows them, the cheapest marked.
        /// </summary>
        public static List<DealEx> TransformDeals(IEnumerable<Deal> deals)
        {
            List<Deal> list = deals.ToList();
            double cheapest = list.Select(m => m.DiscountPrice).DefaultIfEmpty().Min();
            return list.Select(deal =>
            {
                DealEx dealEx = Transform(deal);
                dealEx.IsCheapest = deal.DiscountPrice == cheapest;
                return dealEx;
            }).ToList();
        }

        public static DealEx Transform(Deal deal)
        {
            if (deal == null)
                return null;

            return new DealEx
            {
                SourceDeal = deal,
                IsBestDeal = deal.Game != null && ReferenceEquals(deal.Game.BestDeal, deal),
                IsValid = !deal.IsUnshelved,
                HasDiscount = deal.Discount > 0,
                HasPromotionTime = deal.PromotionTime.HasValue,
                HasCoupon = deal.CouponID > 0,
                IsCouponSoldOut = deal.CouponID > 0 && deal.TotalCouponCount > 0 && deal.RemainingCouponCount <= 0,
                SavePrice = deal.Saves,
                IsShowPreOrder = !deal.IsReleased
            };
        }
    }
}
