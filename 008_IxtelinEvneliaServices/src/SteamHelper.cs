/*
 * Locates the local Steam installation and the data folder of the auto-login user. The install
 * lookups read InstallPath under HKLM and turn any error into an empty string. The user-data
 * lookup reads SteamPath from HKCU and takes AutoLoginUser from config/SteamAppData.vdf. It then
 * finds that account in config/loginusers.vdf, whose block name is parsed as a 64-bit ID. Finally
 * it probes userdata subfolders named after each ID form that this ID converts to. An empty string
 * means not found.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;

namespace Ixtelin.Evnelia.Services
{
    /// <summary>
    /// Steam helper class
    /// </summary>
    public static class SteamHelper
    {
        /// <summary>
        /// Gets the steam install directory.
        /// </summary>
        public static string GetSteamInstallDirectory()
        {
            // Any exception, such as a denied registry read, is caught below and becomes an empty
            // string.
            try
            {
                RegistryView view = RegistryView.Default;
                if (Environment.Is64BitOperatingSystem)
                {
                    // On a 64-bit system the key is read from the 32-bit registry view rather than
                    // the 64-bit one; on a 32-bit system Default already is that view.
                    view = RegistryView.Registry32;
                }

                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    using (RegistryKey steamKey = localKey.OpenSubKey(@"SOFTWARE\Valve\Steam"))
                    {
                        if (steamKey == null)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            object dirObj = steamKey.GetValue("InstallPath");
                            return dirObj == null ? string.Empty : dirObj.ToString();
                        }
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the steam install path
        /// </summary>
        public static string GetSteamInstallPath()
        {
            try
            {
                string steamPath = string.Empty;
                RegistryView view = RegistryView.Default;
                if (Environment.Is64BitOperatingSystem)
                {
                    view = RegistryView.Registry32;
                }

                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    using (RegistryKey steamKey = localKey.OpenSubKey(@"SOFTWARE\Valve\Steam"))
                    {
                        if (steamKey == null)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            object dirObj = steamKey.GetValue("InstallPath");
                            string dir = dirObj == null ? string.Empty : dirObj.ToString();
                            // An empty install directory stays empty instead of becoming a bare
                            // Steam.exe.
                            if (!string.IsNullOrEmpty(dir))
                            {
                                steamPath = global::System.IO.Path.Combine(dir, "Steam.exe");
                            }

                            return steamPath;
                        }
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets the steam last user data path.
        /// </summary>
        public static string GetSteamLastUserDataPath()
        {
            // Unlike the install lookups, this method has no try/catch, so registry and file
            // errors not handled inside VdfFile reach the caller.
            RegistryView registryView = RegistryView.Default;
            if (Environment.Is64BitOperatingSystem)
            {
                registryView = RegistryView.Registry32;
            }

            string steamPath = null;
            using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, registryView))
            using (RegistryKey steamKey = localKey.OpenSubKey(@"Software\Valve\steam", RegistryKeyPermissionCheck.Default, RegistryRights.QueryValues))
            {
                if (steamKey == null)
                {
                    return string.Empty;
                }
                else
                {
                    // SteamPath is read with as string, so a non-string value counts as missing.
                    steamPath = steamKey.GetValue("SteamPath") as string;
                    if (string.IsNullOrWhiteSpace(steamPath))
                    {
                        return string.Empty;
                    }
                }
            }

            string appDataFilePath = Path.Combine(steamPath, "config/SteamAppData.vdf");
            if (!File.Exists(appDataFilePath))
            {
                return string.Empty;
            }

            // Top-level item names are matched case-insensitively, and the first match is used.
            VdfItem appDataItem = VdfFile.ReadVdf(appDataFilePath).FirstOrDefault(p => p.Name.ToLower() == "steamappdata");
            if (appDataItem == null)
            {
                return string.Empty;
            }

            // FindPropertyValue ignores key case, but this value is later compared with
            // accountname exactly, case included.
            string lastUserAccount = appDataItem.FindPropertyValue("AutoLoginUser") as string;
            if (string.IsNullOrWhiteSpace(lastUserAccount))
            {
                return string.Empty;
            }

            string loginUserDataFilePath = Path.Combine(steamPath, "config/loginusers.vdf");
            if (!File.Exists(loginUserDataFilePath))
            {
                return string.Empty;
            }

            VdfItem loginUsersItem = VdfFile.ReadVdf(loginUserDataFilePath).FirstOrDefault(p => p.Name.ToLower() == "users");
            if (loginUsersItem == null)
            {
                return string.Empty;
            }

            // Each child of users is an account block named by its 64-bit ID. Non-item values are
            // skipped, and the first block whose accountname equals AutoLoginUser is taken.
            var lastUserItem = loginUsersItem.Properties.Values.FirstOrDefault(p =>
            {
                var vdfItem = p as VdfItem;
                if (vdfItem == null)
                {
                    return false;
                }

                return vdfItem.FindPropertyValue("accountname") as string == lastUserAccount;
            });

            if (lastUserItem == null)
            {
                return string.Empty;
            }

            string userSteamID64String = ((VdfItem)lastUserItem).Name;
            long userSteamID64 = 0;
            // A block name that is not a valid long yields an empty string.
            if (long.TryParse(userSteamID64String, out userSteamID64))
            {
                // Every forward slash in the found path is turned into a backslash.
                return GetSteamUserDataPath(userSteamID64, steamPath).Replace('/', '\\');
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the steam user data path.
        /// </summary>
        /// <param name="steamID32orSteamID64">The steam I d32or steam I d64.</param>
        /// <param name="steamPath">The steam path.</param>
        private static string GetSteamUserDataPath(long steamID32orSteamID64, string steamPath)
        {
            // Candidates are probed in the order GetAllPossibleFolderName returns them, and the
            // first existing userdata folder wins; if none exists the result is empty.
            long[] possibleFolderNames = GetAllPossibleFolderName(steamID32orSteamID64);
            if (possibleFolderNames == null)
            {
                return string.Empty;
            }

            string userDataPath;

            foreach (long possibleFolderName in possibleFolderNames)
            {
                userDataPath = global::System.IO.Path.Combine(steamPath, "userdata", possibleFolderName.ToString());
                if (global::System.IO.Directory.Exists(userDataPath))
                {
                    return userDataPath;
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Gets all possible folder name.
        /// </summary>
        /// <param name="steamID32orSteamID64">The steam I d32or steam I d64.</param>
        private static long[] GetAllPossibleFolderName(long steamID32orSteamID64)
        {
            // Values strictly above the Individual base are treated as 64-bit IDs; anything at or
            // below it is taken as a 32-bit ID and cast to int.
            if (steamID32orSteamID64 > SteamID64Identifiers.Individual)
            {
                long id64 = steamID32orSteamID64;
                int id = SteamID64ToSteamID(id64);
                int y = GetYFromSteamID32OrSteam64(id64);
                int id32 = SteamIDToSteamID32(id, y);
                // Example: for Individual + 7, y is 1, id is 3 and id32 is 7, so the candidates
                // are 3, 7 and Individual + 7.
                return new long[] { id, id32, id64 };
            }
            else
            {
                int id32 = (int)steamID32orSteamID64;
                int id = SteamID32ToSteamID(id32);
                int y = GetYFromSteamID32OrSteam64(id32);
                // A 32-bit ID carries no base, so both the Individual and Clan 64-bit forms are
                // produced. Example: 7 gives id 3 and y 1, so the candidates are 3, 7, Individual
                // + 7 and Clan + 7.
                long id64_user = SteamIDToSteamID64(id, y, SteamID64Identifiers.Individual);
                long id64_clan = SteamIDToSteamID64(id, y, SteamID64Identifiers.Clan);
                return new long[] { id, id32, id64_user, id64_clan };
            }
        }
        /// <summary>
        /// Gets the y from steam ID32 or steam64.
        /// </summary>
        /// <param name="steamID32orSteamID64">The steam I d32or steam I d64.</param>
        private static int GetYFromSteamID32OrSteam64(long steamID32orSteamID64)
        {
            // y is the lowest bit. Both base constants are even, so a 64-bit ID has the same low
            // bit as its 32-bit form.
            return (int)(steamID32orSteamID64 & 0X01);
        }
        /// <summary>
        /// Steams the I d32to steam I d.
        /// </summary>
        /// <param name="steamID32">The steam I d32.</param>
        private static int SteamID32ToSteamID(int steamID32)
        {
            // Halves after removing the low bit: 7 becomes (7 - 1) / 2 = 3.
            return (steamID32 - GetYFromSteamID32OrSteam64(steamID32)) / 2;
        }
        /// <summary>
        /// Steam64s to steam ID.
        /// </summary>
        /// <param name="steamID64">The steam I d64.</param>
        private static int SteamID64ToSteamID(long steamID64)
        {
            long id = 0x00;

            // IDs above Clan are measured from Clan, all others from Individual; for example,
            // Individual + 9 gives (9 - 1) / 2 = 4.
            if (steamID64 > SteamID64Identifiers.Clan)
            {
                id = (steamID64 - SteamID64Identifiers.Clan - GetYFromSteamID32OrSteam64(steamID64)) / 2;
            }
            else
            {
                id = (steamID64 - SteamID64Identifiers.Individual - GetYFromSteamID32OrSteam64(steamID64)) / 2;
            }

            return (int)id;
        }
        /// <summary>
        /// Steams the I dto steam I d32.
        /// </summary>
        /// <param name="steamID">The steam I d.</param>
        /// <param name="y">The y.</param>
        private static int SteamIDToSteamID32(int steamID, int y)
        {
            // Inverse of SteamID32ToSteamID: id 3 with y 1 gives 7.
            return steamID * 2 + y;
        }
        /// <summary>
        /// Steams the I dto steam I d64.
        /// </summary>
        /// <param name="steamID">The steam I d.</param>
        /// <param name="y">The y.</param>
        /// <param name="steamID64Identifier">The steam I d64 identifier.</param>
        private static long SteamIDToSteamID64(int steamID, int y, long steamID64Identifier)
        {
            // Adds the chosen base to the 32-bit form, so id 3 and y 1 with Individual give
            // Individual + 7.
            return steamID * 2 + y + steamID64Identifier;
        }
        /// <summary>
        /// Steam64 identifiers class define
        /// </summary>
        private static class SteamID64Identifiers
        {
            /// <summary>
            /// GetAllPossibleFolderName and SteamID64ToSteamID compare against these bases to tell
            /// 64-bit IDs from 32-bit ones and to pick the base to subtract.
            /// </summary>
            public static readonly long Individual = 0x0110000100000000;
            public static readonly long Clan = 0x0170000000000000;
        }
    }
}
