using Ixtelin.GameStore.Helpers;

namespace Ixtelin.GameStore.Models
{
    public enum OldCouponTypes
    {
        Unkown = 0,
        Normal = 1,
        NeedShareEmail = 2
    }


    /// <summary>
    /// 取得 Coupon 狀態
    /// </summary>
    public enum CouponTypes
    {
        /// <summary>
        /// 無 Key 與 Store 的連結
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 有 Key 且與 Store 有連結
        /// </summary>
        HasKeyIcon = 1,
    }


}
