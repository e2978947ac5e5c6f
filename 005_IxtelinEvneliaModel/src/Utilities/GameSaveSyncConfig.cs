/*
 * Holds one game's two sync switches and its list of save paths, plus a collection of these under
 * one XML root. Instances go to and from XML through XmlHelper. The parameterless constructor
 * starts with an empty path list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 单款游戏的存档备份设置及存档本地目录
    /// 保存在kel.config
    /// </summary>
    public class GameSaveSyncConfig
    {
        /// <summary>
        /// 游戏名，不含路径
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// 是否包含在同步列表中
        /// </summary>
        public bool IsSync { get; set; } = false;

        /// <summary>
        /// 是否游戏启动时自动同步
        /// </summary>
        public bool IsSyncWhenGameRun { get; set; } = false;

        /// <summary>
        /// 游戏存档的特定目录
        /// </summary>
        [XmlArrayItem("Path")]
        public List<GameSavePathInfo> SavePaths { get; set; } = null;

        public GameSaveSyncConfig()
        {
            this.SavePaths = new List<GameSavePathInfo>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, then replaces the list with a new one holding
        /// the same items. Adding to or removing from either list later does not affect the other,
        /// and a null savePaths leaves the list empty.
        /// </summary>
        public GameSaveSyncConfig(string gameName, bool isSync, bool isSyncWhenGameRun, List<GameSavePathInfo> savePaths)
            : this()
        {
            this.GameName = gameName;
            this.IsSync = isSync;
            this.IsSyncWhenGameRun = isSyncWhenGameRun;

            this.SavePaths = new List<GameSavePathInfo>();

            if (savePaths != null)
            {
                foreach (var item in savePaths)
                {
                    this.SavePaths.Add(item);
                }
            }
        }

        /// <summary>
        /// Deserializes a temporary instance and copies its fields, since a constructor cannot
        /// replace itself; a null SavePaths on the temporary becomes an empty list here.
        /// </summary>
        public GameSaveSyncConfig(string xmlElement)
        {
            var gssc = XmlHelper.Deserialize<GameSaveSyncConfig>(xmlElement);

            this.GameName = gssc.GameName;
            this.IsSync = gssc.IsSync;
            this.IsSyncWhenGameRun = gssc.IsSyncWhenGameRun;

            this.SavePaths = new List<GameSavePathInfo>();
            if (gssc.SavePaths != null)
            {
                foreach (var item in gssc.SavePaths)
                {
                    this.SavePaths.Add(item);
                }
            }
        }

        public override string ToString()
        {
            return XmlHelper.Serialize(this);
        }
    }

   
    /// <summary>
    /// 游戏存档同步信息汇总
    /// </summary>
    [XmlRoot("GameSaveSyncConfigCollection", IsNullable = false)]
    public class GameSaveSyncConfigCollection : List<GameSaveSyncConfig>
    {
    }
}
