/*
 * Promotion kinds numbered from 1, and the All/Owned filter taken by GetAllPromotionsAsync.
 */
using RestSharp.Deserializers;

namespace Ixtelin.GameStore.Models
{
    public enum PromotionTypes
    {
        AdNormal = 1,
        AdNeedAccount = 2,
        Coupon = 3,
        GameCategory = 4,
        Game = 5,
        OldCoupon = 6
    }

    public enum PromotionFilters
    {
        All = 0,
        Owned = 1
    }
}
