/*
 * Wraps a GameStore Deal with change-notifying flags and amounts for binding: discount and coupon
 * states, savings, validity, pre-order and best or cheapest markers. Each notifying setter returns
 * early when the value is unchanged; otherwise it raises PropertyChanging, stores the value and
 * raises PropertyChanged. HasDiscount and IsCouponSoldOut each recompute
 * HasDiscountOrCouponSoldOut after their own change, so the combined flag follows both.
 * CheckSoldOut reads the coupon counts of SourceDeal, so SourceDeal must be set before it is
 * called, and it adjusts the coupon, discount and promotion flags in a fixed order.
 */
using Ixtelin.GameStore.Models;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class DealEx : ObservableObject
    {
        /// <summary>
        /// The wrapped deal. HasPLAYeUnits and CheckSoldOut read it, and CheckSoldOut also writes
        /// its PromotionTime.
        /// </summary>
        public Deal SourceDeal { get; set; }

        public const string IsBestDealPropertyName = "IsBestDeal";
        private bool isBestDeal;

        public bool IsBestDeal
        {
            get
            {
                return isBestDeal;
            }

            set
            {
                // Skipping equal values keeps bindings from getting change events when nothing
                // changed. Every notifying setter below uses the same guard.
                if (isBestDeal == value)
                {
                    return;
                }

                RaisePropertyChanging(IsBestDealPropertyName);
                isBestDeal = value;
                RaisePropertyChanged(IsBestDealPropertyName);
            }
        }
        public const string IsCheapestPropertyName = "IsCheapest";
        private bool isCheapest;

        public bool IsCheapest
        {
            get
            {
                return isCheapest;
            }

            set
            {
                if (isCheapest == value)
                {
                    return;
                }

                RaisePropertyChanging(IsCheapestPropertyName);
                isCheapest = value;
                RaisePropertyChanged(IsCheapestPropertyName);
            }
        }

        public const string IsValidPropertyName = "IsValid";
        private bool isValid;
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
        /// <summary>
        /// Kept equal to HasDiscount OR IsCouponSoldOut by those two setters. It is stored, not
        /// derived on read, so it is only as current as the last change to either source.
        /// </summary>
        public const string HasDiscountOrCouponSoldOutPropertyName = "HasDiscountOrCouponSoldOut";
        private bool hasDiscountOrCouponSoldOut;
        public bool HasDiscountOrCouponSoldOut
        {
            get
            {
                return hasDiscountOrCouponSoldOut;
            }
            set
            {
                if (hasDiscountOrCouponSoldOut == value)
                {
                    return;
                }

                RaisePropertyChanging(HasDiscountOrCouponSoldOutPropertyName);
                hasDiscountOrCouponSoldOut = value;
                RaisePropertyChanged(HasDiscountOrCouponSoldOutPropertyName);
            }
        }

        public const string DescriptionPropertyName = "Description";
        private string description;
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

        public const string HasDiscountPropertyName = "HasDiscount";
        private bool hasDiscount;
        public bool HasDiscount
        {
            get
            {
                return hasDiscount;
            }

            set
            {
                if (hasDiscount == value)
                {
                    return;
                }

                RaisePropertyChanging(HasDiscountPropertyName);
                hasDiscount = value;
                RaisePropertyChanged(HasDiscountPropertyName);
                // Recomputed after the new discount is stored, using the backing field of the
                // coupon flag. For example, clearing HasDiscount while the coupon is sold out
                // still leaves the combined flag true.
                HasDiscountOrCouponSoldOut = value || isCouponSoldOut;
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no notification, so a binding only sees a new
        /// value when it rereads the object.
        /// </summary>
        public bool HasPromotionTime { get; set; }

        public const string HasGrabbedCouponPropertyName = "HasGrabbedCoupon";
        private bool hasGrabbedCoupon;
        public bool HasGrabbedCoupon
        {
            get
            {
                return hasGrabbedCoupon;
            }

            set
            {
                if (hasGrabbedCoupon == value)
                {
                    return;
                }

                RaisePropertyChanging(HasGrabbedCouponPropertyName);
                hasGrabbedCoupon = value;
                RaisePropertyChanged(HasGrabbedCouponPropertyName);
            }
        }

        public const string HasCouponPropertyName = "HasCoupon";
        private bool hasCoupon;
        public bool HasCoupon
        {
            get
            {
                return hasCoupon;
            }

            set
            {
                if (hasCoupon == value)
                {
                    return;
                }

                RaisePropertyChanging(HasCouponPropertyName);
                hasCoupon = value;
                RaisePropertyChanged(HasCouponPropertyName);
            }
        }
        public const string IsCouponSoldOutPropertyName = "IsCouponSoldOut";
        private bool isCouponSoldOut;
        public bool IsCouponSoldOut
        {
            get
            {
                return isCouponSoldOut;
            }

            set
            {
                if (isCouponSoldOut == value)
                {
                    return;
                }

                RaisePropertyChanging(IsCouponSoldOutPropertyName);
                isCouponSoldOut = value;
                RaisePropertyChanged(IsCouponSoldOutPropertyName);
                // Mirrors the HasDiscount setter: the new sold-out value is combined with the
                // stored discount flag.
                HasDiscountOrCouponSoldOut = hasDiscount || value;
            }
        }
        public const string SavePricePropertyName = "SavePrice";
        private double savePrice;
        public double SavePrice
        {
            get
            {
                return savePrice;
            }

            set
            {
                // Exact comparison of doubles. Going from 10.0 to 10.000001 raises both events,
                // and NaN never equals itself, so assigning NaN raises them every time.
                if (savePrice == value)
                {
                    return;
                }

                RaisePropertyChanging(SavePricePropertyName);
                savePrice = value;
                RaisePropertyChanged(SavePricePropertyName);
            }
        }
        public const string CouponSavePropertyName = "CouponSave";
        private double couponSave;
        public double CouponSave
        {
            get
            {
                return couponSave;
            }

            set
            {
                if (couponSave == value)
                {
                    return;
                }

                RaisePropertyChanging(CouponSavePropertyName);
                couponSave = value;
                RaisePropertyChanged(CouponSavePropertyName);
            }
        }

        public const string IsShowPreOrderPropertyName = "IsShowPreOrder";
        private bool _isShowPreOrder;
        public bool IsShowPreOrder
        {
            get
            {
                return _isShowPreOrder;
            }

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

        public const string HasPLAYeUnitsPropertyName = "HasPLAYeUnits";
        public bool HasPLAYeUnits
        {
            // Computed on every read. It is false when there is no SourceDeal, and otherwise true
            // for any non-zero remaining count, negative values included. This class raises no
            // change event when that count changes.
            get { return SourceDeal == null ? false : SourceDeal.PLAYeRemainingUnitCount != 0; }
        }

        /// <summary>
        /// SourceDeal is dereferenced without a check, so it must be non-null. Trace:
        /// TotalCouponCount 5 and RemainingCouponCount 0 set IsCouponSoldOut to true, which makes
        /// the combined flag true. The next step then clears HasDiscount, and the combined flag
        /// stays true because the coupon is still sold out.
        /// </summary>
        internal void CheckSoldOut()
        {
            // A deal with a total of 0 or fewer coupons leaves IsCouponSoldOut at its earlier
            // value rather than forcing it to false.
            if (SourceDeal.TotalCouponCount > 0)
            {
                IsCouponSoldOut = SourceDeal.RemainingCouponCount == 0;
            }

            // Checked after the update above, so a deal that just ran out of coupons loses its
            // discount flag in the same call.
            if (IsCouponSoldOut)
            {
                HasDiscount = false;
            }

            // When the deal has a coupon, the promotion time is cleared on the underlying Deal as
            // well as on the local flag, so later readers of SourceDeal also see no promotion.
            if (HasCoupon)
            {
                SourceDeal.PromotionTime = null;
                HasPromotionTime = false;
            }
        }
    }
}
