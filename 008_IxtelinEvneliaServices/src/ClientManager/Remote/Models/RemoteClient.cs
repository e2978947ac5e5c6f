/*
 * Describes one client record from the remote client query; GetClientAsync returns only the first
 * such record in the reply. Json.NET fills these properties by name.
 */
using System;

namespace Ixtelin.Evnelia.Services.ClientManager.Remote.Models
{
    class RemoteClient
    {
        public string DisplayName { get; set; }

        public string Distributor { get; set; }

        public string Size { get; set; }

        public string DownUrl { get; set; }

        public string Version { get; set; }

        public string SupportKelVersion { get; set; }

        public string ComponentVersion { get; set; }

        public string Registry32 { get; set; }

        public string Registry64 { get; set; }

        public string OfficialUrl { get; set; }

        public string ClientIcon { get; set; }

        public string MD5 { get; set; }

        public string Location { get; set; }

        public string AdditionalPath { get; set; }

        /// <summary>
        /// An integer that is passed through as received and not interpreted here.
        /// </summary>
        public int DetectMode { get; set; }

        public string SystemRequirement { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable, so a missing or null time stays null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? UpdateTime { get; set; }

        public string ClientGroup { get; set; }
    }
}
