/*
 * Wraps a sequence of newly browsed games in a message; the constructor stores the same reference,
 * unchecked and uncopied.
 */
using Ixtelin.Evnelia.Model.Core;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Model.Games
{
    public class AddBrowsedGamesNotifyMessage
    {
        public IEnumerable<Game> NewGames { get; set; }

        public AddBrowsedGamesNotifyMessage(IEnumerable<Game> newGames)
        {
            NewGames = newGames;
        }
    }
}
