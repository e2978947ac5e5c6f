/*
 * Holds one game's name, size and two flags as a plain record; the constructor sets all four
 * properties, which stay publicly settable afterwards.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    public class MigrateGameData
    {
        public string GameName { get; set; }
        public long GameSize { get; set; }
        public bool IsMigrate { get; set; }
        /// <summary>
        /// Filled from the constructor's isDir argument.
        /// </summary>
        public bool IsDire { get; set; }

        public MigrateGameData(string name, long size , bool isMigrate, bool isDir)
        {
            this.GameName = name;
            this.GameSize = size;
            this.IsMigrate = isMigrate;
            this.IsDire = isDir;
        }
    }
}
