/*
 * XML list root for Defrag items, exchanged with the defrag module as text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("DefragCollection", Namespace = "", IsNullable = false)]
    public class DefragCollection : List<Defrag>
    { 
    }
}
