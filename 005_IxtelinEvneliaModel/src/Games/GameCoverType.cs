/*
 * Declares game artwork kinds; unassigned values default to DefaultGameCover, which is 0.
 */
namespace Ixtelin.Evnelia.Model.Games
{
    public enum GameCoverType
    {
        DefaultGameCover,
        CustomGameCover,
        GameIcon
    }
}
