/*
 * XML-serializable list of entries that each carry only a Name, written under the DocumentApps
 * root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
namespace Ixtelin.Evnelia.Model.System
{
    [XmlRoot("DocumentApps", IsNullable = false)]
    public class DocumentApps : List<DocumentApp>
    {
    }

    public class DocumentApp
    {
        public string Name { get; set; }
    }
}
