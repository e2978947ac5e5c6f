/*
 * Lists the sources a game can come from and a video quality scale.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public enum GameCategory
    {
        Direct,
        Origin,
        Steam,
        GameFly,
        Unkown,
        BattleNet,
        Uplay,
        Nexon,
        Goggalaxy,
        Garena,
        URL
    }

    public enum VideoQuality
    {
        /// <summary>
        /// Values count up from zero, so a larger number means lower quality.
        /// </summary>
        Highest = 0,
        High,
        Normal,
        Low,
        Lowest
    }
}
