/*
 * XML list root for Tweak items, with an empty namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("TweakCollection", Namespace = "", IsNullable = false)]
    public class TweakCollection : List<Tweak>
    {
    }
}
