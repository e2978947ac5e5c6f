/*
 * Game grouping states; Favorite is 0, so it is the default.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public enum GameGroupType
    {
        Favorite,
        Normal,
        Deleted
    }
}
