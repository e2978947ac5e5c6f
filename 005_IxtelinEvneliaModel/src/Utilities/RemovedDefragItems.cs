/*
 * XML-serializable list whose entries each record a Name and a Target string, written under the
 * RemovedDefragItemList root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 手动被删除的碎片，防止下次启动被再次加载
    /// </summary>
    [XmlRoot("RemovedDefragItemList", IsNullable = false)]
    public class RemovedDefragItemList : List<RemovedDefragItem>
    {
    }

    public class RemovedDefragItem
    {
        public string Name { get; set; }

        public string Target { get; set; }
    }

}
