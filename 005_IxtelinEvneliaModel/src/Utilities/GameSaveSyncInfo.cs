/*
 * Records one game's sync details and keeps a collection of such records under one XML root. The
 * details are user id, game name, local modify time in UTC and as text, synced time, time zone id,
 * MD5 and stored size. The string constructor and ToString convert a record to and from an XML
 * fragment by hand, with the same element names on both sides.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

using Ixtelin.WPF.Library.Helper;

#endregion

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 每个游戏的同步信息，保存在GameSaveSyncInfo.xml文件中
    /// </summary>
    public class GameSaveSyncInfo
    {
        /// <summary>
        /// 玩家的UID
        /// </summary>
        public string UID { get; set; }

        /// <summary>
        /// 游戏名
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// 游戏存档最近一次被修改的时间（UTC格式）
        /// </summary>
        public DateTime? FileLastModifyTimeUTC { get; set; }

        /// <summary>
        /// 游戏存档最近一次被修改的时间（玩家本地时间）
        /// </summary>
        public string FileLastModifyTimeLocalStr { get; set; }

        /// <summary>
        /// 此次同步时游戏存档的时间
        /// </summary>
        public DateTime? SyncedSavesTime { get; set; }

        /// <summary>
        /// .Net库中TimeZoneInfo.Id
        /// http://msdn.microsoft.com/en-us/library/system.timezoneinfo.id.aspx
        /// </summary>
        public string TimeZoneID { get; set; }

        /// <summary>
        /// 文件MD5
        /// </summary>
        public string FileMD5 { get; set; }

        /// <summary>
        /// 云服务器保存的游戏存档大小
        /// </summary>
        public long GameSavesSize { get; set; }



        public GameSaveSyncInfo()
        {
        }
        
        /// <summary>
        /// In the argument list, the local time text follows the UTC time, and size comes before
        /// md5.
        /// </summary>
        public GameSaveSyncInfo(string uid, string gameName, DateTime? modifyTimeUTC, string modifyTimeLocalStr,
            DateTime? syncedSavesDateTime, string timeZoneID, long size, string md5)
        {
            this.UID = uid;
            this.GameName = gameName;
            this.FileLastModifyTimeUTC = modifyTimeUTC;
            this.SyncedSavesTime = syncedSavesDateTime;
            this.TimeZoneID = timeZoneID;
            this.GameSavesSize = size;
            this.FileLastModifyTimeLocalStr = modifyTimeLocalStr;
            this.FileMD5 = md5;
        }


        public GameSaveSyncInfo(string xmlElement)
        {
            var element = XElement.Parse(xmlElement);

            this.UID = (string)element.Element("UID");
            this.GameName = (string)element.Element("GameName");
            // An absent or empty element becomes null, so the empty element ToString writes for a
            // null time reads back as null. Other text goes through XElement's DateTime
            // conversion, which throws on text it cannot parse.
            this.FileLastModifyTimeUTC = string.IsNullOrEmpty((string)element.Element("FileLastModifyTimeUTC")) ? (DateTime?)null : (DateTime?)element.Element("FileLastModifyTimeUTC");
            this.SyncedSavesTime = string.IsNullOrEmpty((string)element.Element("SyncedSavesTime")) ? (DateTime?)null : (DateTime?)element.Element("SyncedSavesTime");
            this.TimeZoneID = (string)element.Element("TimeZoneID");
            // The size element must be present and numeric, because the cast to a non-nullable
            // long throws otherwise.
            this.GameSavesSize = (long)element.Element("GameSavesSize");
            this.FileLastModifyTimeLocalStr = (string)element.Element("FileLastModifyTimeLocalStr");
            // The MD5 value is stored in an element named MD5, not FileMD5, matching ToString.
            this.FileMD5 = (string)element.Element("MD5");
        }


        /// <summary>
        /// 导出属性信息
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null DateTime? produces an empty element, while a set value is written in XML
            // round-trip date format, keeping its Kind, so the string constructor can read it
            // back.
            XElement element = new XElement("GameSaveSyncInfo", new XElement("UID", this.UID),
                                                 new XElement("GameName", this.GameName),
                                                 new XElement("FileLastModifyTimeUTC", this.FileLastModifyTimeUTC),
                                                 new XElement("SyncedSavesTime", this.SyncedSavesTime),
                                                 new XElement("TimeZoneID", this.TimeZoneID),
                                                 new XElement("GameSavesSize", this.GameSavesSize),
                                                 new XElement("FileLastModifyTimeLocalStr", this.FileLastModifyTimeLocalStr),
                                                 new XElement("MD5", this.FileMD5));
            return element.ToString();
        }
    }

    /// <summary>
    /// 所有游戏的同步信息
    /// </summary>
    [XmlRoot("GameSaveSyncInfoCollection", IsNullable = false)]
    public class GameSaveSyncInfoCollection : List<GameSaveSyncInfo>
    {

    }
}
