/*
 * Carries a beta invite link and a list of versions, and converts them into a BetaVersionInfo for
 * the rest of the program.
 */
using System.Collections.Generic;

namespace Ixtelin.GameStore.Models
{
    internal class InnerBetaVersionResult : InnerGameStoreResult
    {
        public string SourceUrl
        {
            get
            {
                return _sourceUrl;
            }

            set
            {
                _sourceUrl = value;
            }
        }

        public List<string> Versions
        {
            get
            {
                return _versions;
            }

            set
            {
                _versions = value;
            }
        }

        /// <summary>
        /// Copies the invite link as is and puts a list in BetaVersions that is never null.
        /// </summary>
        public BetaVersionInfo ToBetaVersionInfo()
        {
            var betaVersionInfo = new BetaVersionInfo();

            betaVersionInfo.InviteUrl = _sourceUrl;

            // An absent list becomes an empty one, so callers can enumerate BetaVersions without a
            // null check.
            if (_versions != null)
            {
                // Only the reference is assigned, so this object and the returned info share one
                // list instance.
                betaVersionInfo.BetaVersions = _versions;
            }
            else
            {
                betaVersionInfo.BetaVersions = new List<string>();
            }

            return betaVersionInfo;
        }

        private string _sourceUrl;
        private List<string> _versions;
    }
}
