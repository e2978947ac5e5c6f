/*
 * Carries the result of claiming a coupon to the UI. InnerCouponResult is the store's answer, with
 * the result code and message inherited from InnerGameStoreResult. ToCouponResult copies its three
 * data fields into a new bindable CouponResult and renames RemainingCoupons to
 * RemainingCouponCount.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// The code a user got by claiming a coupon.
    /// </summary>
    public class CouponResult : ObservableObject
    {
        private string _couponCode;
        public string CouponCode { get { return _couponCode; } set { Set(ref _couponCode, value); } }

        private int _remainingCouponCount;
        public int RemainingCouponCount { get { return _remainingCouponCount; } set { Set(ref _remainingCouponCount, value); } }

        /// <summary>
        /// Kept as the raw double the store sends, with no conversion to a date or time.
        /// </summary>
        private double _couponCloseTime;
        public double CouponCloseTime { get { return _couponCloseTime; } set { Set(ref _couponCloseTime, value); } }
    }

    internal class InnerCouponResult : InnerGameStoreResult
    {
        public string CouponCode { get; set; }

        public int RemainingCoupons { get; set; }

        public double CouponCloseTime { get; set; }

        public CouponResult ToCouponResult()
        {
            return new CouponResult
            {
                CouponCode = CouponCode,
                RemainingCouponCount = RemainingCoupons,
                CouponCloseTime = CouponCloseTime
            };
        }
    }
}
