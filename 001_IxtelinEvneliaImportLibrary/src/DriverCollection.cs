/*
 * XML list root for Driver items returned by DriverController.ScanDrivers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("DriverCollection", Namespace = "", IsNullable = false)]
    public class DriverCollection : List<Driver>
    {
    }
}
