/*
 * Eleven folder identifiers numbered implicitly from Contacts = 0 to Videos = 10, so reordering
 * members changes their integer values.
 */
using System.Dynamic;

namespace Ixtelin.Evnelia.Services.System
{
    public enum KnownFolder
    {
        Contacts,
        Desktop,
        Documents,
        Downloads,
        Favorites,
        Links,
        Music,
        Pictures,
        SavedGames,
        SavedSearches,
        Videos
    }
}
