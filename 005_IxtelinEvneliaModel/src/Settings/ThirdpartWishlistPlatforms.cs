/*
 * Wishlist platforms with fixed values: Steam 0, Gamersgate 1, Gog 2.
 */
namespace Ixtelin.Evnelia.Model.Settings
{
    public enum ThirdpartWishlistPlatforms
    {
        Steam = 0,
        Gamersgate = 1,
        Gog = 2
    }
}
