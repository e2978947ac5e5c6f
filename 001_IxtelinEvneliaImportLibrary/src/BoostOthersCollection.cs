/*
 * XML list root for BoostOthers items, parsed by BoostController.GetOthers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("BoostOthersCollection", Namespace = "", IsNullable = false)]
    public class BoostOthersCollection : List<BoostOthers>
    { 
    }
}
