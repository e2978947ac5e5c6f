/*
 * Application-level settings with a field-by-field Clone and value-based Equals and GetHashCode.
 * Equals and GetHashCode cover the same seven properties and leave out LatestAvroUploadTimeUtc, so
 * two configs that differ only in that timestamp compare equal, while Clone still copies it.
 */
using System;

namespace Ixtelin.Evnelia.Model.System
{
    public class AppConfig
    {
        public bool StartWithWindows { get; set; }
        public bool MinimizeToSystemTray { get; set; }    
        public bool IsUpdated { get; set; }
        public bool AutoSignIn { get; set; }
        public String UserAccount { get; set; }
        public Int32 AppRunTimes { get; set; }
        public String AppVersion { get; set; }
        public DateTime? LatestAvroUploadTimeUtc { get; set; }

        /// <summary>
        /// Both assignments match the bool default; every other member keeps its type default: null
        /// strings, zero AppRunTimes, null timestamp.
        /// </summary>
        public AppConfig()
        {
            IsUpdated = false;
            StartWithWindows = false;
        }

        /// <summary>
        /// Copies every property into a new instance; all of them are value types, nullable values
        /// or strings.
        /// </summary>
        public AppConfig Clone()
        {
            return new AppConfig
            {
                StartWithWindows = StartWithWindows,
                MinimizeToSystemTray = MinimizeToSystemTray,
                IsUpdated = IsUpdated,
                AutoSignIn = AutoSignIn,
                UserAccount = UserAccount,
                AppRunTimes = AppRunTimes,
                AppVersion = AppVersion,
                LatestAvroUploadTimeUtc = LatestAvroUploadTimeUtc
            };
        }

        #region compare
        public override bool Equals(object obj)
        {
            var o = obj as AppConfig;
            // Null and objects that are not AppConfig yield false.
            if (o == null)
            {
                return false;
            }

            if (o.StartWithWindows == StartWithWindows
                && o.MinimizeToSystemTray == MinimizeToSystemTray
                && o.IsUpdated == IsUpdated
                && o.AutoSignIn == AutoSignIn
                && o.UserAccount == UserAccount
                && o.AppRunTimes == AppRunTimes
                && o.AppVersion == AppVersion)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Sums the member hashes with null strings counted as 0, so configs that are Equals
            // hash alike; swapping two bool values gives the same sum.
            return StartWithWindows.GetHashCode()
                + MinimizeToSystemTray.GetHashCode()
                + IsUpdated.GetHashCode()
                + AutoSignIn.GetHashCode()
                + (UserAccount != null ? UserAccount.GetHashCode() : 0)
                + AppRunTimes.GetHashCode()
                + (AppVersion != null ? AppVersion.GetHashCode() : 0);
        }
        #endregion

    }
}
