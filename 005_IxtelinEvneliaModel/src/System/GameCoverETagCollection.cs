/*
 * Pairs a Flag string with an ETag string, and gathers such pairs in a list serialized under the
 * GameCoverETagCollection root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Model.System
{
    public class GameCoverETag
    {
        public string Flag { get; set; }

        public string ETag { get; set; }
    }

    /// <summary>
    /// 游戏封面图片中Keys
    /// </summary>
    [XmlRoot("GameCoverETagCollection", IsNullable = false)]
    public class GameCoverETagCollection : List<GameCoverETag>
    {
    }

}
