/*
 * XML list root for ScanGames items, parsed by GameManageController.GetGames.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("ScanGamesCollection", Namespace = "", IsNullable = false)]
    public class ScanGamesCollection : List<ScanGames>
    { 
    }
}
