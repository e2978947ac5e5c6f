/*
 * Defines a process entry of three strings and a list of them that XmlSerializer writes under a
 * SpecialGameProcesses root element with no namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Model.Core
{
    public class GameProcess
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string MapPath { get; set; }
    }

    [XmlRootAttribute("SpecialGameProcesses", Namespace = "", IsNullable = false)]
    public class SpecialGameProcesses :List<GameProcess>
    {

    }
}
