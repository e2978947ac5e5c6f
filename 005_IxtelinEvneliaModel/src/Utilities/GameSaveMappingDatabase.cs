/*
 * Three XML-serializable shapes: a list of mappings, each pairing a save-database game name with a
 * scanner game name, and a list of filter file names. None of them holds logic.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 存档云端的配置信息，云端的数据库列表也使用此结构
    /// </summary>
    [XmlRoot("GameSaveMappingDataBase", IsNullable = false)]
    public class GameSaveMappingDatabase : List<GameSaveMapping>
    {
    }

    /// <summary>
    /// 映射表的单条
    /// </summary>
    public class GameSaveMapping
    {
        /// <summary>
        /// 映射数据库中游戏名
        /// </summary>
        public string GameSaveName { get; set; }

        /// <summary>
        /// 真实游戏名：使用Game Scanner中定义的名字
        /// </summary>
        public string GameScannerName { get; set; }


        /// <summary>
        /// A public parameterless constructor lets XmlSerializer create entries while reading the
        /// list.
        /// </summary>
        public GameSaveMapping() { }

        /// <summary>
        /// 从游戏名和标准真实游戏名初始化数据
        /// </summary>
        public GameSaveMapping(string gameSaveName, string gameScannerName)
        {
            GameSaveName = gameSaveName;
            GameScannerName = gameScannerName;
        }

    }

    /// <summary>
    /// 存档过滤文件列表
    /// </summary>
    [XmlRoot("GameSaveFilterFiles", IsNullable = false)]
    public class GameSaveFilterFiles : List<GameSaveFilterFile>
    {
    }

    /// <summary>
    /// Each filter entry carries just a file Name string.
    /// </summary>
    public class GameSaveFilterFile
    {
        public string Name { get; set; }
    }
}
