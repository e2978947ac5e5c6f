/*
 * XML list root for BoostProcesses items, parsed by BoostController.GetProcesses.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    [XmlRoot("BoostProcessesCollection", Namespace = "", IsNullable = false)]
    public class BoostProcessesCollection : List<BoostProcesses>
    { 
    }
}
