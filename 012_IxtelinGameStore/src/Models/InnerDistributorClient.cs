/*
 * Holds a distributor client download record and maps it to DistributorClient, turning the Size
 * text into a count. The count is the leading number of the text multiplied by 1024 twice,
 * whatever unit letters follow it.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Ixtelin.GameStore.Helpers;

namespace Ixtelin.GameStore.Models
{
    internal class InnerDistributorClient
    {
        /// <summary>
        /// Accepts an integer or decimal number with a dot, followed directly by letters only;
        /// spaces, commas or a leading sign make the match fail.
        /// </summary>
        private static Regex _sizeRegex = new Regex(@"^(?<num>\d+([.]\d+)?)[a-zA-Z]*$");

        public int Distributor { get; set; }

        public string Size { get; set; }

        public string DownUrl { get; set; }

        public string Version { get; set; }

        public string SystemRequirement { get; set; }

        public string Description { get; set; }

        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// The integer distributor is cast to the client type, and the time is converted through
        /// TimeHelper; Size is set only when the text parses.
        /// </summary>
        public DistributorClient ToDistributorClient()
        {
            var distributorClient = new DistributorClient()
            {
                ClientType = (GameDistributorClientTypes)Distributor,
                DownloadUrl = DownUrl,
                Version = Version,
                SystemRequirement = SystemRequirement,
                Description = Description,
                UpdateTime = TimeHelper.ConvertToLocalTime(UpdateTime)
            };

            // Empty or non-matching text leaves Size at its default, so "1.5 GB", with its space,
            // sets nothing.
            if (!string.IsNullOrEmpty(Size))
            {
                var match = _sizeRegex.Match(Size);

                if (match.Success)
                {
                    // The suffix is ignored: "1.5GB" and "1.5MB" both give 1.5 * 1024 * 1024 =
                    // 1572864, and the invariant culture keeps "." as the decimal point under any
                    // locale.
                    distributorClient.Size = (long)(double.Parse(match.Groups["num"].Value, CultureInfo.InvariantCulture) * 1024 * 1024);
                }
            }

            return distributorClient;
        }
    }
}
