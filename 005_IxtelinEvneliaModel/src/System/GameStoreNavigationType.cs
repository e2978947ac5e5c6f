/*
 * Store pages with fixed values, Latest 0 to WishList 4.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum GameStoreNavigationType
    {
        Latest = 0,
        Promotions = 1,
        AllGames = 2,
        Recommended = 3,
        WishList = 4
    }
}
