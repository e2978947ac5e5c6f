/*
 * YouTube upload categories, numbered 0 (Autos) to 14 (Travel) in declaration order.
 */
namespace Ixtelin.Evnelia.Model.Community
{
    public enum YouTubeShareCategory
    {
        Autos,
        Comedy,
        Education,
        Entertainment,
        Film,
        Games,
        Howto,
        Music,
        News,
        Nonprofit,
        People,
        Animals,
        Tech,
        Sports,
        Travel,
    }
}
