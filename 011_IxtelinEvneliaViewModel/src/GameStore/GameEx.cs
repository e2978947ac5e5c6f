/*
 * Wraps a store Game for binding in the game store views, adding display flags, a save text, a
 * description, wishlist state and a best-deal wrapper. Most properties raise change events only
 * when the new value differs from the old one, so repeated assignments stay silent. Some setters
 * raise both changing and changed, others only changed, and a few auto-properties raise nothing,
 * so those must be set before the item is bound. IsShowCouponShortTitle is computed from the
 * source game on each read rather than stored.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using Ixtelin.GameStore.Models;
    using Ixtelin.WPF.Library;

    public class GameEx : ObservableObject
    {
        public const string SourceGamePropertyName = "SourceGame";
        public const string IsShowPercentPropertyName = "IsShowPercent";
        public const string SaveTextPropertyName = "SaveText";
        public const string IsValidPropertyName = "IsValid";
        public const string DescriptionPropertyName = "Description";
        public const string IsShowCouponShortTitlePropertyName = "IsShowCouponShortTitle";
        public const string IsInWishlistPropertyName = "IsInWishlist";
        public const string IsOperatingWishlistPropertyName = "IsOperatingWishlist";
        public const string IsHumbleBundlePropertyName = "IsHumbleBundle";
        public const string IsShowPreOrderPropertyName = "IsShowPreOrder";
        public const string BestDealPropertyName = "BestDeal";

        private Game sourceGame;
        /// <summary>
        /// Defaults to true, so the percentage shows unless a caller turns it off.
        /// </summary>
        private bool isShowPercent = true;
        private string saveText;
        private bool isValid;
        private string description;
        private bool isInWishlist;
        private bool isOperatingWishlist;
        private bool _isHumbleBundle;
        private bool _isShowPreOrder;
        private DealEx _bestDeal;

        /// <summary>
        /// Replacing the game raises changing and changed for SourceGame only. No event is raised
        /// here for IsShowCouponShortTitle, even though its result depends on this value.
        /// </summary>
        public Game SourceGame
        {
            get
            {
                return sourceGame;
            }
            set
            {
                if (sourceGame == value)
                {
                    return;
                }

                RaisePropertyChanging(SourceGamePropertyName);
                sourceGame = value;
                RaisePropertyChanged(SourceGamePropertyName);
            }
        }

        /// <summary>
        /// Plain auto-properties with no change events, so a bound view is not told when they
        /// change after it first reads them.
        /// </summary>
        public bool IsBestDeal { get; set; }
        public bool HasDiscount { get; set; }
        public bool HasPromotionTime { get; set; }

        public bool IsShowPercent
        {
            get
            {
                return isShowPercent;
            }
            set
            {
                if (isShowPercent == value)
                {
                    return;
                }

                RaisePropertyChanging(IsShowPercentPropertyName);
                isShowPercent = value;
                RaisePropertyChanged(IsShowPercentPropertyName);
            }
        }

        public string SaveText
        {
            get
            {
                return saveText;
            }
            set
            {
                if (saveText == value)
                {
                    return;
                }

                RaisePropertyChanging(SaveTextPropertyName);
                saveText = value;
                RaisePropertyChanged(SaveTextPropertyName);
            }
        }

        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                if (isValid == value)
                {
                    return;
                }

                RaisePropertyChanging(IsValidPropertyName);
                isValid = value;
                RaisePropertyChanged(IsValidPropertyName);
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description == value)
                {
                    return;
                }

                RaisePropertyChanging(DescriptionPropertyName);
                description = value;
                RaisePropertyChanged(DescriptionPropertyName);
            }
        }

        /// <summary>
        /// True only when there is a source game whose BestDeal exists with zero coupons and whose
        /// CouponShortTitle is non-empty. For example, a BestDeal with TotalCouponCount 0 and a
        /// title of "10% off" gives true. TotalCouponCount 3 or a null BestDeal gives false
        /// whatever the title.
        /// </summary>
        public bool IsShowCouponShortTitle
        {
            get
            {
                if (sourceGame == null)
                {
                    return false;
                }

                if (sourceGame.BestDeal == null || sourceGame.BestDeal.TotalCouponCount > 0)
                {
                    return false;
                }

                return !string.IsNullOrEmpty(sourceGame.CouponShortTitle);
            }
        }

        public bool IsInWishlist
        {
            get
            {
                return isInWishlist;
            }
            set
            {
                if (isInWishlist == value)
                {
                    return;
                }

                RaisePropertyChanging(IsInWishlistPropertyName);
                isInWishlist = value;
                RaisePropertyChanged(IsInWishlistPropertyName);
            }
        }

        public bool IsOperatingWishlist
        {
            get
            {
                return isOperatingWishlist;
            }
            set
            {
                if (isOperatingWishlist == value)
                {
                    return;
                }

                RaisePropertyChanging(IsOperatingWishlistPropertyName);
                isOperatingWishlist = value;
                RaisePropertyChanged(IsOperatingWishlistPropertyName);
            }
        }

        /// <summary>
        /// Unlike SourceGame and the earlier setters, this one and the two that follow raise only
        /// the changed event, with no changing event first.
        /// </summary>
        public bool IsHumbleBundle
        {
            get { return _isHumbleBundle; }
            set
            {
                if (_isHumbleBundle == value)
                {
                    return;
                }

                _isHumbleBundle = value;
                RaisePropertyChanged(IsHumbleBundlePropertyName);
            }
        }

        public bool IsShowPreOrder
        {
            get { return _isShowPreOrder; }
            set
            {
                if (_isShowPreOrder == value)
                {
                    return;
                }

                _isShowPreOrder = value;
                RaisePropertyChanged(IsShowPreOrderPropertyName);
            }
        }

        /// <summary>
        /// Auto-property without notification, like IsBestDeal.
        /// </summary>
        public bool HasCoupon { get; set; }

        /// <summary>
        /// Separate from SourceGame.BestDeal, which IsShowCouponShortTitle reads; setting this
        /// wrapper does not change that result.
        /// </summary>
        public DealEx BestDeal
        {
            get { return _bestDeal; }
            set
            {
                if (_bestDeal == value)
                {
                    return;
                }

                _bestDeal = value;
                RaisePropertyChanged(BestDealPropertyName);
            }
        }
    }
}
