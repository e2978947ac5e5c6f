/*
 * Lists the kinds a featured item can be, numbered from 1, so the default 0 matches no member.
 */
using RestSharp.Deserializers;

namespace Ixtelin.GameStore.Models
{
    public enum FeatureTypes
    {
        Url = 1,
        Game = 2,
        Coupon = 3,
        Category = 4,
    }
}
