using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// Scan games info.
    /// </summary>
    public class ScanGames
    {
        /// <summary>
        /// Gets or Sets the game guid.
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// Gets or Sets the game id.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Gets or Sets the game name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the game vendor.
        /// </summary>
        public string Vendor { get; set; }

        /// <summary>
        /// Gets or Sets the game description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or Sets the path of the launch file.
        /// </summary>
        public string LaunchFile { get; set; }

        /// <summary>
        /// Gets or Sets the path of the work.
        /// </summary>
        public string WorkPath { get; set; }

        /// <summary>
        /// Gets or Sets the path of the parameters.
        /// </summary>
        public string Param { get; set; }

        /// <summary>
        /// Gets or Sets the path of icon resource.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Gets or Sets whether is user plus game.
        /// </summary>
        public bool IsUserGame { get; set; }

        /// <summary>
        /// Gets or Sets the game category.
        /// </summary>
        public GameCategory Category { get; set; }

        /// <summary>
        /// Gets or Sets the game genre.
        /// </summary>
        public string Genre { get; set; }

        /// <summary>
        /// Gets or Sets monitor file list.
        /// </summary>
        [XmlArrayItem("Value")]
        public List<string> MonitorFiles { get; set; }

        public ScanGames()
        {
            this.GUID = string.Empty;
            this.ID = string.Empty;
            this.Name = string.Empty;
            this.Vendor = string.Empty;
            this.Description = string.Empty;
            this.LaunchFile = string.Empty;
            this.WorkPath = string.Empty;
            this.Param = string.Empty;
            this.Icon = string.Empty;
            this.Genre = string.Empty;
            this.MonitorFiles = new List<string>();
        }
    }
}
