/*
 * Message pairing an added flag with the last added game; the constructor sets both, and public
 * setters allow later changes.
 */
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Model.Games
{
    public class AddGameViewCloseNotifyMessage
    {
        public bool IsAddedGame { get; set; }

        public Game LastAddGame { get; set; }

        public AddGameViewCloseNotifyMessage(bool isAddedGame, Game lastAddGame)
        {
            IsAddedGame = isAddedGame;
            LastAddGame = lastAddGame;
        }
    }
}
