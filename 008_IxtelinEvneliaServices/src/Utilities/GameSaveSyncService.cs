/*
 * Finds where a game keeps its save files on this Windows machine, and which registry keys belong
 * to it, by reading XML databases of save locations. A game name is first mapped through the
 * mapping database to one or more save-database names. Each name selects GameEntry elements, and
 * each entry's ID selects Directories or RegistryList rows. A Directories row gives a
 * special-folder token plus a relative path, and GetGameSavesPathCore turns it into an absolute
 * path using known folders, Steam or Uplay install locations, or a registry value.
 * GetSavesPathChanged compares a game's stored paths with freshly resolved ones.
 */
using Microsoft.Win32;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services.IxtelinCloudservices;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Ixtelin.Evnelia.Services.Utilities
{
    public static class GameSaveSyncService
    {
        /// <summary>
        /// Puts the save databases that ship beside the program (its GameSaves folder) in the config folder, where they are read.
        /// </summary>
        public static void InstallDatabases()
        {
            // GetGameSaveMappingName and GetSpecifyGameEntry read the first two files through the
            // ConstantResource paths, so these files must be in place before any lookup runs.
            foreach (string fileName in new[] { "GameSavesDatabase.xml", "GameSaveMappingDataBase.xml", "GameSavesFilterFiles.xml" })
            {
                ConstantResource.CopyShippedConfigFile(fileName, "GameSaves", true);
            }
        }

        // Convert path format into FullPath
        public static List<GameSavePathInfo> ConvertGameSavesPath(List<GameSavePathInfo> lstPath)
        {
            // The result has one item per input item, in the same order, even when resolution
            // fails.
            List<GameSavePathInfo> lstNewPath = new List<GameSavePathInfo>();
            foreach (GameSavePathInfo info in lstPath)
            {
                GameSavePathInfo gspi = null;
                // When a SpecialPath token is present, the path is resolved again for this
                // machine. Registry arguments are passed as null, so a %REGISTRY% entry resolves
                // to nothing here and falls through to the stored FullPath.
                if (!String.IsNullOrEmpty(info.SpecialPath))
                {
                    gspi = GetGameSavesPathCore(info.SpecialPath, info.Path, null, null, null);
                }

                if (gspi == null)
                {
                    gspi = new GameSavePathInfo();
                    
                    // Fallback for unknown tokens, missing Steam or Uplay installs and registry
                    // entries: forward slashes in the stored FullPath become backslashes, and a
                    // null FullPath becomes empty.
                    gspi.FullPath = (info.FullPath != null) ? (info.FullPath.Replace('/', '\\')) : string.Empty;
                }

                gspi.DefinedFiles = info.DefinedFiles;
                gspi.ExcludedFiles = info.ExcludedFiles;
                lstNewPath.Add(gspi);
            }

            return lstNewPath;
        }
        
        /// <summary>
        /// Returns one GameSavePathInfo per distinct resolved folder across every mapped name and
        /// entry. Rows that cannot be resolved are logged and skipped.
        /// </summary>
        public static IEnumerable<GameSavePathInfo> GetGameLocalSavesPath(string gameName)
        {
            // get game mapping info
            var gameNames = GetGameSaveMappingName(gameName).ToList();
            // The requested name is also searched, unless a mapping already yields it in any
            // letter case.
            if (!gameNames.Any(g => g.ToUpperInvariant() == gameName.ToUpperInvariant()))
            {
                gameNames.Add(gameName);
            }


            List<GameSavePathInfo> lstPath = new List<GameSavePathInfo>();
            foreach (var gName in gameNames)
            {
                // query game save informations
                IEnumerable<XElement> entries = GetSpecifyGameEntry(gName);
                // An exception while reading one name's entries is logged and ends that name only;
                // the remaining names are still processed.
                try
                {
                    // process each playing style
                    foreach (var entry in entries)
                    {
                       var entryID = (UInt32)entry.Element("ID");

                        // StreamElements is lazy, so every entry reopens the database and scans
                        // all Directories rows from the start for ones whose GameID equals this
                        // entry's ID.
                        foreach (var dir in StreamElements(ConstantResource.GameSavesDatabasePath, "Directories").Where(dir => entryID == (UInt32)dir.Element("GameID"))
                                                                                           .Select(dir =>
                                                                                                        new GameSaveInfo((string)dir.Element("SpecialPath"), (string)dir.Element("Path"), (string)dir.Element("RegHive"), (string)dir.Element("RegPath"), (string)dir.Element("RegValue"), (string)dir.Element("DefinedFiles"), (string)dir.Element("ExcludedFiles")))
                            )
                        {
                            // Passing gameName lets the %STEAM_CACHE%-style lookups log which game
                            // the Steam user path was resolved for.
                            var gspi = GetGameSavesPathCore(dir.SpecialPath, dir.Path, dir.RegHive, dir.RegPath, dir.RegKey, gameName);

                            if (gspi == null)
                            {
                                UtilityHelper.PrintLog(string.Format("GameName: {0}\r\n SpecialPath: {1}\r\n Path: {2}\r\n RegHive: {3}\r\n RegPath: {4}\r\n RegValue: {5}", gameName, dir.SpecialPath, dir.Path, dir.RegHive, dir.RegPath, dir.RegKey));
                                continue;
                            }

                            try
                            {
                                // add a special path into list
                                var existingInfo = lstPath.FirstOrDefault(pathInfo => Path.GetFullPath(pathInfo.FullPath.ToUpperInvariant()) == Path.GetFullPath(gspi.FullPath.ToUpperInvariant()));
                                if (existingInfo != null)
                                {
                                    // File lists are merged only when both sides are non-empty and
                                    // differ ignoring case. For example, "a.sav" and "b.sav"
                                    // become "a.sav|b.sav". If either side is empty, the existing
                                    // value is kept.
                                    if (!string.IsNullOrEmpty(existingInfo.DefinedFiles) && !string.IsNullOrEmpty(gspi.DefinedFiles))
                                    {
                                        if (existingInfo.DefinedFiles.ToUpperInvariant() != gspi.DefinedFiles.ToUpperInvariant())
                                        {
                                            existingInfo.DefinedFiles = string.Format("{0}|{1}", existingInfo.DefinedFiles, gspi.DefinedFiles);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(existingInfo.ExcludedFiles) && !string.IsNullOrEmpty(gspi.ExcludedFiles))
                                    {
                                        if (existingInfo.ExcludedFiles.ToUpperInvariant() != gspi.ExcludedFiles.ToUpperInvariant())
                                        {
                                            existingInfo.ExcludedFiles = string.Format("{0}|{1}", existingInfo.ExcludedFiles, gspi.ExcludedFiles);
                                        }
                                    }
                                }
                                else
                                {
                                    // The first time a folder is seen, it takes the row's file
                                    // filters as they are.
                                    gspi.DefinedFiles = dir.DefinedFiles;
                                    gspi.ExcludedFiles = dir.ExcludedFiles;
                                    lstPath.Add(gspi);
                                }
                            }
                            catch (Exception ex)
                            {
                                UtilityHelper.PrintLog("GetGameLocalSavesPath error: " + gspi.FullPath.ToUpperInvariant() + "\r\n" + ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog("GetGameLocalSavesPath error: \r\n" + ex.Message);
                }
            }

            return lstPath;
        }

        /// <summary>
        /// Collects the registry hive/path pairs listed in RegistryList for every entry of the
        /// game. Unlike GetGameLocalSavesPath, it searches the requested name only when no mapping
        /// exists at all.
        /// </summary>
        public static IEnumerable<GameSaveRegInfo> GetGameRegistryInfo(string gameName)
        {
            // get game mapping info
            var gameNames = GetGameSaveMappingName(gameName).ToList();
            if (gameNames.Count == 0)
            {
                gameNames.Add(gameName);
            }

            List<GameSaveRegInfo> lstReg = new List<GameSaveRegInfo>();
            foreach (var gName in gameNames)
            {
                // query game save informations
                IEnumerable<XElement> entries = GetSpecifyGameEntry(gName);
                // process each playing style
                foreach (var entry in entries)
                {
                    var entryID = (UInt32)entry.Element("ID");

                    var selRegList = StreamElements(ConstantResource.GameSavesDatabasePath, "RegistryList").Where(reg => entryID == (UInt32)reg.Element("GameID"))
                           .Select(reg => new GameSaveRegInfo((string)reg.Element("Hive"), (string)reg.Element("Path")));

                    lstReg.AddRange(selRegList);
                }
            }

            return lstReg;
        }

        /// <summary>
        /// Matching on GameScannerName is exact and case-sensitive. The query is lazy, so the file
        /// is read only when the result is enumerated.
        /// </summary>
        private static IEnumerable<string> GetGameSaveMappingName(string gsGameName)
        {
            return StreamElements(ConstantResource.GameSaveMappingDatabasePath, "GameSaveMapping")
                    .Where(entry => entry.Element("GameScannerName").Value == gsGameName)
                    .Select(entry => entry.Element("GameSaveName").Value);
        }

        /// <summary>
        /// Yields every element with the given name at any depth and never descends into a yielded
        /// element. The file is opened anew on each enumeration and closed when enumeration ends.
        /// </summary>
        private static IEnumerable<XElement> StreamElements(string uri, string elementName)
        {
            using (XmlReader reader = XmlReader.Create(uri))
            {
                // MoveToContent followed by Read steps past the root start tag, so the root itself
                // is never yielded even if its name matches.
                reader.MoveToContent();
                reader.Read();

                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == elementName)
                    {
                        // ReadFrom consumes the whole element and leaves the reader on the next
                        // node, which is why this branch does not call Read.
                        yield return (XElement)XNode.ReadFrom(reader);
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown token, or when Steam, the Steam user data path, Uplay or the
        /// registry value cannot be found. Otherwise FullPath is the resolved base folder joined
        /// with the relative path.
        /// </summary>
        private static GameSavePathInfo GetGameSavesPathCore(string specialPath, string path, string regHive, string regPath, string regKey, string gameName = "") 
        {
            if (path != null)
            {
                // Separators are normalized before combining, so "My Games/Save" becomes "My
                // Games\Save".
                path = path.Replace('/', '\\');
            }

            GameSavePathInfo gspi = new GameSavePathInfo();
            gspi.SpecialPath = specialPath;
            gspi.Path = path;

            // Token matching ignores case. A null specialPath throws here rather than returning
            // null.
            switch (specialPath.ToUpper())
            {
                case "%APPDATA_LOCAL%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%APPDATA_COMMON%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%DOCUMENTS%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%STEAM%":
                    gspi.AbsoluteSpecialPath = GetSteamInstalledDirectory();
                    if (String.IsNullOrEmpty(gspi.AbsoluteSpecialPath))
                    {
                        return null;
                    }

                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%REGISTRY%":
                    // For registry rows the path is appended to the directory read from the
                    // registry value, instead of to a known folder.
                    var registryValue = GetSpecifyRegistryPath(regHive, regPath, path, regKey);
                    if (registryValue == null)
                    {
                        return null;
                    }

                    gspi.AbsoluteSpecialPath = registryValue.Item1;
                    gspi.FullPath = registryValue.Item2;
                    break;
                case "%APPDATA%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%SHARED_DOCUMENTS%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%STEAM_CLOUD%":
                    gspi.AbsoluteSpecialPath = SteamHelper.GetSteamLastUserDataPath();
                    UtilityHelper.PrintLog(string.Format("GameName:{0}, Last steam user data path:{1}.", gameName, gspi.AbsoluteSpecialPath));
                    if (String.IsNullOrEmpty(gspi.AbsoluteSpecialPath))
                    {
                        return null;
                    }
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%UPLAY%":
                    gspi.AbsoluteSpecialPath = GetUplayInstallDirectory();
                    if (String.IsNullOrEmpty(gspi.AbsoluteSpecialPath))
                    {
                        return null;
                    }
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%SAVED_GAMES%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    // The Saved Games folder is built as UserProfile\Saved Games, not looked up as
                    // a known folder.
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, "Saved Games", path);
                    break;
                case "%STEAM_CACHE%":
                    gspi.AbsoluteSpecialPath = GetSteamInstalledDirectory();
                    if (string.IsNullOrEmpty(gspi.AbsoluteSpecialPath))
                    {
                        return null;
                    }
                    // Resolves inside Steam's game install area: the Steam folder D:\Steam and
                    // path "Game\Save" give D:\Steam\steamapps\common\Game\Save.
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, "steamapps\\common", path);
                    break;
                case "%USER_PROFILE%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%PROG_FILES_86%":
                    gspi.AbsoluteSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                case "%APPDATA_LOCALLOW%":
                    // LocalLow is the sibling of Local: C:\Users\A\AppData\Local gives
                    // C:\Users\A\AppData\LocalLow.
                    string local = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                    gspi.AbsoluteSpecialPath = Path.Combine(local, "LocalLow");
                    gspi.FullPath = Path.Combine(gspi.AbsoluteSpecialPath, path);
                    break;
                default:
                    return null;
            }

            return gspi;
        }

        private static string GetSteamInstalledDirectory()
        {
            return SteamHelper.GetSteamInstallDirectory();
        }

        /// <summary>
        /// Returns (base folder, base folder + "\" + path), or null when the hive name is not one
        /// of the five listed or the value is empty. For example, D:\Game and "Saves" give
        /// D:\Game\Saves.
        /// </summary>
        private static Tuple<string, string> GetSpecifyRegistryPath(string regHive, string regPath, string path, string regKey)
        {
            string realPath = string.Empty;
            switch (regHive)
            {
                case "HKEY_LOCAL_MACHINE":
                    realPath = GetRegistryValue(Registry.LocalMachine, regPath, regKey);
                    break;
                case "HKEY_CURRENT_USER":
                    realPath = GetRegistryValue(Registry.CurrentUser, regPath, regKey);
                    break;
                case "HKEY_CLASSES_ROOT":
                    realPath = GetRegistryValue(Registry.ClassesRoot, regPath, regKey);
                    break;
                case "HKEY_USERS":
                    realPath = GetRegistryValue(Registry.Users, regPath, regKey);
                    break;
                case "HKEY_CURRENT_CONFIG":
                    realPath = GetRegistryValue(Registry.CurrentConfig, regPath, regKey);
                    break;
            }

            if (string.IsNullOrEmpty(realPath))
            {
                return null;
            }

            // The two parts are joined with string.Format, not Path.Combine, so a null path leaves
            // a trailing backslash.
            return new Tuple<string, string>(realPath, string.Format("{0}\\{1}", realPath, path));
        }

        /// <summary>
        /// A value naming an executable is reduced to its folder: "D:\Game\game.exe" (any letter
        /// case of .exe) gives "D:\Game". A missing subkey, a missing value or any exception gives
        /// an empty string.
        /// </summary>
        private static string GetRegistryValue(RegistryKey rk, string regPath, string regKey)
        {
            RegistryKey rkSteam = null;
            try
            {
                rkSteam = rk.OpenSubKey(regPath);
                if (rkSteam == null)
                {
                    return string.Empty;
                }
                string regValue = (string)rkSteam.GetValue(regKey);
                if (regValue.ToLower().EndsWith(".exe"))
                {
                    return Path.GetDirectoryName(regValue);
                }
                else
                {
                    return regValue;
                }
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (rkSteam != null)
                {
                    rkSteam.Dispose();
                }
                rk.Dispose();
            }
        }

        /// <summary>
        /// Holds one Directories row. Its RegKey is filled from the RegValue element.
        /// </summary>
        private class GameSaveInfo
        {
            public string SpecialPath { get; set; }
            public string Path { get; set; }
            public string RegHive { get; set; }
            public string RegPath { get; set; }
            public string RegKey { get; set; }
            public string DefinedFiles { get; set; }
            public string ExcludedFiles { get; set; }

            public GameSaveInfo(string specialPath, string path, string regHive, string regPath, string regKey, string definedFiles, string excludedFiles)
            {
                this.SpecialPath = specialPath;
                this.Path = path;
                this.RegHive = regHive;
                this.RegPath = regPath;
                this.RegKey = regKey;
                this.DefinedFiles = definedFiles;
                this.ExcludedFiles = excludedFiles;
            }
        }

        /// <summary>
        /// Reads InstallLocation from the Uplay uninstall key under HKEY_LOCAL_MACHINE. A missing
        /// key or an error gives an empty string, and the caller then returns null for %UPLAY%
        /// rows.
        /// </summary>
        private static string GetUplayInstallDirectory()
        {
            RegistryKey regMachine = Registry.LocalMachine;
            RegistryKey rkSteam = null;
            try
            {
                rkSteam = regMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Uplay");
                if (rkSteam == null)
                {
                    return string.Empty;

                }

                return (string)rkSteam.GetValue("InstallLocation");
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (rkSteam != null)
                {
                    rkSteam.Dispose();
                }
                regMachine.Dispose();
            }
        }

        private static IEnumerable<XElement> GetSpecifyGameEntry(string gameName)
        {
            // GameName is compared ignoring case, in contrast to the mapping lookup.
            return StreamElements(ConstantResource.GameSavesDatabasePath, "GameEntry").Where(entry => ((string)entry.Element("GameName")).ToUpperInvariant() == gameName.ToUpperInvariant());
        }

        /// <summary>
        /// Returns true when the stored paths differ from comparePath, or from freshly resolved
        /// paths when comparePath is null. A change in count counts as a change; otherwise every
        /// stored path must appear in the other list with exact, case-sensitive equality, and order
        /// is ignored.
        /// </summary>
        public static bool GetSavesPathChanged(Ixtelin.Evnelia.Model.Utilities.GameSave gameItem, List<string> comparePath = null)
        {
            bool isPathChanged = false;
            if (comparePath == null)
            {
                var setInfo = GameSaveSyncService.GetGameLocalSavesPath(gameItem.GameName).Select(m => m.FullPath).ToList();
                comparePath = setInfo.ToList();
            }

            // A null stored item is treated as an empty path, so it matches only an empty string
            // in the other list.
            var gamePath = gameItem.GameSavesPath.Select(m => ((m == null) ? "" : m.FullPath)).ToList();
            if (gamePath != null && comparePath != null)
            {
                if (gamePath.Count() != comparePath.Count())//数量不相等，肯定路径发生改变了
                {
                    isPathChanged = true;
                }
                else 
                {
                    foreach (var path in gamePath)
                    {
                        var result = comparePath.FirstOrDefault(m => m == path);
                        if (result == null)
                        {
                            isPathChanged = true;
                            break;
                        }
                    }
                }

            }
            else if (gamePath == null && comparePath == null || (gamePath != null && comparePath == null) || (comparePath != null && gamePath == null))
            {
                isPathChanged = true;
            }

            return isPathChanged;
        }
    }
}
