/*
 * Wraps one Game for a thumbnail and derives which badges and labels to show. Coupons on the best
 * deal (TotalCouponCount above zero) decide most flags: they show the exclusive badge and, if the
 * game asks for it, the coupon count, while hiding the promotion and coupon short title. The price
 * shows for any game with a best deal whose type is not Outbound. Flags are computed on read, and
 * any change on the game is relayed as a change of all properties.
 */
using Ixtelin.WPF.Library;
using Ixtelin.GameStore.Models;
using System;
using System.ComponentModel;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class GameThumbnailViewModel : ObservableObject
    {
        public const string GamePropertyName = "Game";
        private Game _game;

        public Game Game
        {
            get
            {
                return _game;
            }
        }

        public const string IsShowPromotionPropertyName = "IsShowPromotion";

        public bool IsShowPromotion
        {
            get
            {
                if (null == _game)
                {
                    return false;
                }
                // A missing best deal also hides the promotion, so only a game with a deal, no
                // coupons and a PromotionTime value shows it.
                if (null == _game.BestDeal || _game.BestDeal.TotalCouponCount > 0)
                {
                    return false;
                }
                return _game.PromotionTime.HasValue;
            }
        }

        public const string IsShowCouponShortTitlePropertyName = "IsShowCouponShortTitle";

        public bool IsShowCouponShortTitle
        {
            get
            {
                if (null == _game)
                {
                    return false;
                }
                if (null == _game.BestDeal || _game.BestDeal.TotalCouponCount > 0)
                {
                    return false;
                }
                // With a deal and no coupons the title shows when it is non-empty; for example
                // zero coupons and a title set return true.
                return !string.IsNullOrEmpty(_game.CouponShortTitle);
            }
        }

        public const string IsShowIxtelinExclusivePropertyName = "IsShowIxtelinExclusive";

        public bool IsShowIxtelinExclusive
        {
            get
            {
                if (null == _game)
                {
                    return false;
                }
                // The reverse of the coupon checks above: true exactly in the case that hides the
                // promotion and the short title.
                if (null != _game.BestDeal && _game.BestDeal.TotalCouponCount > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public const string IsShowPCSCountPropertyName = "IsShowPCSCount";

        public bool IsShowPCSCount
        {
            get
            {
                if (null == _game)
                {
                    return false;
                }

                return null != _game.BestDeal &&
                    _game.BestDeal.TotalCouponCount > 0 &&
                    _game.IsShowCouponCount;
            }
        }

        public const string IsShowPricePropertyName = "IsShowPrice";

        public bool IsShowPrice
        {
            get
            {
                if (null == _game)
                {
                    return false;
                }
                // Outbound games never show a price, even with a best deal, because this check
                // runs before the deal test.
                if (_game.Type == GameTypes.Outbound)
                {
                    return false;
                }
                if (null != _game.BestDeal)
                {
                    return true;
                }
                return false;
            }
        }

        public GameThumbnailViewModel(Game game)
        {
            _game = game;

            // The event manager subscribes weakly; the empty name listens to every property name
            // of the game.
            PropertyChangedEventManager.AddHandler(game, Game_PropertyChanged, string.Empty);
        }

        void Game_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty name refreshes every binding on this view model at once.
            RaisePropertyChanged(string.Empty);
        }
    }
}
