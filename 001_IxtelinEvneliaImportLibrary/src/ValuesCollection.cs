/*
 * List of strings that SetGameShowOnVirtualDesktop serializes to XML for the boost module.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public class ValuesCollection
    {
        /// <summary>
        /// Serializes as a Values element holding one Value element per string.
        /// </summary>
        [XmlArray("Values")]
        [XmlArrayItem("Value")]
        public List<string> Values { get; set; }

        public ValuesCollection()
        {
            this.Values = new List<string>();
        }
    }
}
