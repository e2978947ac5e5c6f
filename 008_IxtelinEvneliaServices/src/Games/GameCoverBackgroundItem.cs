/*
 * Pairs a game name with its stored background colour hex string.
 */
namespace Ixtelin.Evnelia.Services.Games
{
    public class GameCoverBackgroundItem
    {
        public string GameName { get; set; }
        public string HexColor { get; set; }
    }
}
