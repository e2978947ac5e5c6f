/*
 * Exposes one FeatureGame to bindings and derives display flags from it: whether to show the
 * coupon short title, the price and the PCS block, depending mostly on whether the game's best
 * deal has coupons. Every flag is computed on each read from the wrapped object, and nothing is
 * cached. Any property change on the wrapped object is therefore relayed as a change of all
 * properties. The getters treat a null wrapped object, game or best deal as hiding the flag.
 */
using Ixtelin.GameStore.Models;
using Ixtelin.WPF.Library;
using System.ComponentModel;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class FeatureGameViewModel : ObservableObject
    {
        public const string FeatureGamePropertyName = "FeatureGame";
        private FeatureGame _featureGame;

        public FeatureGame FeatureGame
        {
            get
            {
                return _featureGame;
            }
        }

        public const string GamePropertyName = "Game";

        public Game Game
        {
            get
            {
                if (null == _featureGame)
                {
                    return null;
                }
                return _featureGame.Game;
            }
        }

        public const string IsShowCouponShortTitlePropertyName = "IsShowCouponShortTitle";

        public bool IsShowCouponShortTitle
        {
            get
            {
                if (null == _featureGame)
                {
                    return false;
                }
                // Coupons on the best deal take priority: when TotalCouponCount is above zero the
                // short title is hidden, whatever the FeatureGame's own flag says.
                if (null != _featureGame.Game &&
                    null != _featureGame.Game.BestDeal &&
                    _featureGame.Game.BestDeal.TotalCouponCount > 0)
                {
                    return false;
                }
                return _featureGame.IsShowCouponShortTitle;
            }
        }

        public const string IsShowPricePropertyName = "IsShowPrice";

        public bool IsShowPrice
        {
            get
            {
                if (null == _featureGame)
                {
                    return false;
                }
                if (null == _featureGame.Game ||
                    null == _featureGame.Game.BestDeal)
                {
                    return false;
                }
                // Price shows when there are coupons, when there is no short title, or when the
                // FeatureGame asks for the coupon price. Example: zero coupons, a title set and
                // IsShowCouponPrice false hides it.
                return _featureGame.Game.BestDeal.TotalCouponCount > 0 || string.IsNullOrEmpty(_featureGame.CouponShortTitle) || _featureGame.IsShowCouponPrice;
            }
        }

        public const string IsShowPCSPropertyName = "IsShowPCS";

        public bool IsShowPCS
        {
            get
            {
                if (null == _featureGame)
                {
                    return false;
                }
                if (null == _featureGame.Game ||
                    null == _featureGame.Game.BestDeal)
                {
                    return false;
                }
                // True exactly when the best deal has coupons, the same case that hides the short
                // title.
                if (_featureGame.Game.BestDeal.TotalCouponCount > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public FeatureGameViewModel(FeatureGame game)
        {
            _featureGame = game;

            // The event manager subscribes weakly, so the model does not keep this view model
            // alive; the empty name listens to changes of every property.
            PropertyChangedEventManager.AddHandler(game, FeatureGame_PropertyChanged, string.Empty);
        }

        void FeatureGame_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty name tells bindings that every property may have changed.
            RaisePropertyChanged(string.Empty);
        }
    }
}
