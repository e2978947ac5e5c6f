/*
 * XML list root for BoostServices items, parsed by BoostController.GetServices.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("BoostServicesCollection", Namespace = "", IsNullable = false)]
    public class BoostServicesCollection : List<BoostServices>
    { 
    }
}
