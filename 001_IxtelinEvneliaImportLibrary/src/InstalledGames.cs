namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// Installed games info.
    /// </summary>
    public class InstalledGames
    {
        /// <summary>
        /// Gets or Sets the file name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the file path.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or Sets the parameters.
        /// </summary>
        public string Param { get; set; }

        /// <summary>
        /// Gets or Sets the path of the work.
        /// </summary>
        public string WorkPath { get; set; }

        /// <summary>
        /// Gets or Sets the path of icon resource.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Gets or Sets the original file name.
        /// </summary>
        public string Original { get; set; }

        public InstalledGames()
        {
            this.Name = string.Empty;
            this.FilePath = string.Empty;
            this.Param = string.Empty;
            this.WorkPath = string.Empty;
            this.Icon = string.Empty;
            this.Original = string.Empty;
        }
    }
}
