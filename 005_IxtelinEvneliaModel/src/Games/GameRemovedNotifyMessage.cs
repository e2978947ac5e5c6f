/*
 * Message pairing a removal flag with the removed game; the constructor sets both, and public
 * setters allow later changes.
 */
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Model.Games
{
    public class GameRemovedNotifyMessage
    {
        public bool IsGameRemoved { get; set; }

        public Game RemovedGame { get; set; }

        public GameRemovedNotifyMessage(bool isGameRemoved, Game removedGame)
        {
            IsGameRemoved = isGameRemoved;
            RemovedGame = removedGame;
        }
    }
}
