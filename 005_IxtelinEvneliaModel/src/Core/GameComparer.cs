using System;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Model.Core
{
    /// <summary>
    /// Distinct game
    /// </summary>
    public class GameComparer : IEqualityComparer<Game>
    {

        public bool Equals(Game x, Game y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether the Game's properties are equal.
            return x.GUID == y.GUID;
        }

        public int GetHashCode(Game game)
        {
            //Check whether the object is null
            if (Object.ReferenceEquals(game, null)) return 0;

            //Get hash code for the GUID field.
            int hashID = game.GUID.GetHashCode();

            //Calculate the hash code for the game.
            return hashID;
        }

    }
}
