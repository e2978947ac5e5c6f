/*
 * Names one registry location as a hive plus a key path, with a parameterless constructor and one
 * taking both parts.
 */
#region Using Directives


#endregion

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 游戏注册表信息
    /// </summary>
    public class GameSaveRegInfo
    {
        /// <summary>
        /// 例如，HKEY_LOCAL_MACHINE，HKEY_CURRENT_USER
        /// </summary>
        public string Hive { get; set; }

        /// <summary>
        /// 例如,SOFTWARE\Westwood\Red Alert 2
        /// </summary>
        public string Path { get; set; }

        public GameSaveRegInfo()
        {
        }

        public GameSaveRegInfo(string hive, string path)
        {
            this.Hive = hive;
            this.Path = path;
        }
    
        public override string ToString()
        {
            // Joins hive and path with a backslash, so HKEY_CURRENT_USER and SOFTWARE\Game give
            // HKEY_CURRENT_USER\SOFTWARE\Game.
            return string.Format("{0}\\{1}", this.Hive, this.Path);
        }
    }
}
