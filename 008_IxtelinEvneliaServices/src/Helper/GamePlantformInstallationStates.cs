/*
 * Detects installed game launchers from registry entries. Most launchers are also checked by
 * confirming that the executable named in the registry exists on disk. Instances come only from
 * the static factory, which fills a fresh object and returns it. The async wrapper runs the same
 * scan on a thread-pool thread. A flag stays false when its key or value is missing or empty, or
 * when the file it names does not exist.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Ixtelin.Evnelia.Services.Helper
{
    public class GamePlantformInstallationStates
    {
        public bool IsBattleNetInstalled { get; private set; }
        public bool IsSteamInstalled { get; private set; }
        public bool IsOriginInstalled { get; private set; }
        public bool IsGameFlyInstalled { get; private set; }
        public bool IsUplayInstalled { get; private set; }
        public bool IsPlayfireInstalled { get; private set; }

        /// <summary>
        /// The private constructor and private setters mean callers only ever read a finished
        /// snapshot built by the factory.
        /// </summary>
        private GamePlantformInstallationStates()
        {

        }

        /// <summary>
        /// Registry and file access are blocking, so they run on the thread pool; an exception from
        /// the scan surfaces through the returned task.
        /// </summary>
        public static Task<GamePlantformInstallationStates> GetGamePlantformInstallationStatesAsync()
        {
            return Task.Run(() =>
            {
                return GetGamePlantformInstallationStates();
            });
        }

        private static GamePlantformInstallationStates GetGamePlantformInstallationStates()
        {
            var states = new GamePlantformInstallationStates();

            var is64Bit = Environment.Is64BitOperatingSystem;
            // On 64-bit Windows the 32-bit registry view is opened, which maps to the WOW6432Node
            // branch; on 32-bit Windows the default view is used.
            var wow6432KeyView = RegistryView.Default;
            if(is64Bit)
            {
                wow6432KeyView = RegistryView.Registry32;
            }

            using (var regHKLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, wow6432KeyView))
            {
                using (var battlenetCapabilities = regHKLM.OpenSubKey(@"SOFTWARE\Blizzard Entertainment\Battle.net\Capabilities"))
                {
                    if (battlenetCapabilities != null)
                    {
                        var value = battlenetCapabilities.GetValue("ApplicationIcon") as string;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The value must start with a double-quoted path; for
                            // "\"C:\\BN\\Battle.net.exe\",0" the greedy capture yields
                            // C:\BN\Battle.net.exe, and an unquoted value fails the match.
                            Match m = Regex.Match(value.Trim(), @"^[""](?<filePath>.+)[""]");

                            states.IsBattleNetInstalled = m.Success && File.Exists(m.Groups["filePath"].Value);
                        }
                    }
                }

                using (var origin = regHKLM.OpenSubKey(@"SOFTWARE\Origin"))
                {
                    if (origin != null)
                    {
                        var value = origin.GetValue("ClientPath") as string;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The Origin ClientPath value is a full executable path, so it is
                            // checked directly without combining.
                            states.IsOriginInstalled = File.Exists(value);
                        }
                    }
                }

                using (var steam = regHKLM.OpenSubKey(@"SOFTWARE\Valve\Steam"))
                {
                    if (steam != null)
                    {
                        var value = steam.GetValue("InstallPath") as string;
                        if (!string.IsNullOrEmpty(value))
                        {
                            string path = null;
                            try
                            {
                                // Path.Combine can throw on invalid path characters; the error is
                                // logged, path stays null and the Steam flag stays false.
                                path = Path.Combine(value, "steam.exe");
                            }
                            catch (Exception e)
                            {
                                UtilityHelper.PrintLog(string.Format("Combine path({0}) failed:{1}", value, e), writable: true);
                            }

                            if (!string.IsNullOrEmpty(path))
                            {
                                states.IsSteamInstalled = File.Exists(path);
                            }
                        }
                    }
                }

                using (var uplay = regHKLM.OpenSubKey(@"SOFTWARE\Ubisoft\Launcher"))
                {
                    if (uplay != null)
                    {
                        var value = uplay.GetValue("InstallDir") as string;
                        if (!string.IsNullOrEmpty(value))
                        {
                            string path = null;
                            try
                            {
                                // Uses the same pattern as Steam: the install folder is joined
                                // with the executable name, and a failed join is logged rather
                                // than thrown.
                                path = Path.Combine(value, "Uplay.exe");
                            }
                            catch (Exception e)
                            {
                                UtilityHelper.PrintLog(string.Format("Combine path({0}) failed:{1}", value, e), writable: true);
                            }

                            if (!string.IsNullOrEmpty(path))
                            {
                                states.IsUplayInstalled = File.Exists(path);
                            }
                        }
                    }
                }
            }


            // The current-user hive is opened with the same view chosen for the machine hive.
            using (var regHKCU = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, wow6432KeyView))
            {
                using (var playfire = regHKCU.OpenSubKey(@"Software\Microsoft\Playfire"))
                {
                    if (playfire != null)
                    {
                        object value = playfire.GetValue("installed");
                        // The value is compared by its string form, so both a DWORD 1 and the
                        // string "1" count; no file check is made for Playfire.
                        if (value != null && value.ToString() == "1")
                        {
                            states.IsPlayfireInstalled = true;
                        }
                    }
                }
            }

            return states;
        }
    }
}
