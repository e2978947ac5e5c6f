/*
 * XML list root for InstalledGames items, used by the local-list and file-info calls.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("InstalledGamesCollection", Namespace = "", IsNullable = false)]
    public class InstalledGamesCollection : List<InstalledGames>
    { 
    }
}
