/*
 * Packages a game's save folders and registry keys into one zip for upload, and unpacks such a zip
 * back onto the local save folders. It also measures save folders by total size and newest write
 * time, and keeps a per-account XML record of bind times and file hashes. Which files count is
 * decided in the same way everywhere: a per-folder include pattern, a per-folder exclude pattern
 * and a global filter list that the static constructor loads once into _filterFiles.
 * CreateUploadDirectoryAsync builds the zip layout that CoverGameSavesDirectoryAsync later
 * expects: one numbered folder per save path holding a CloudSavePath.txt descriptor, plus an
 * optional registry folder.
 */
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services.Helper;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.Utilities
{
    /// <summary>
    /// Stateless apart from _filterFiles, so every member can be called from any thread once the
    /// type has been initialised.
    /// </summary>
    public static class GameSaveDirectoryService
    {
        /// <summary>
        /// One entry of the per-account bind file that SaveKelBindTime writes and GetKelBindTime
        /// reads back, keyed by GameName.
        /// </summary>
        public struct BindTimeData
        {
            /// <summary>
            /// Hex hash of the bound file, or null when no entry exists for the game.
            /// </summary>
            public string FileMD5;

            /// <summary>
            /// Null when the game has no stored entry, because GetKelBindTime builds its default
            /// this way.
            /// </summary>
            public DateTime? BindTime;

            public string GameName;

            public BindTimeData(string game, DateTime? dt, string md5)
            {
                FileMD5 = md5;
                BindTime = dt;
                GameName = game;
            }
        }

        /// <summary>
        /// Wraps a list that stays null until init is called, since a default struct value leaves
        /// reference fields unset.
        /// </summary>
        private struct GroupBindTimeData
        {
            public List<BindTimeData> listData;

            public void init()
            {
                listData = new List<BindTimeData>();
            }
        }

        /// <summary>
        /// Global list of name patterns that are never counted or copied; null when loading failed,
        /// in which case IsFilterFiles matches nothing.
        /// </summary>
        private static GameSaveFilterFiles _filterFiles;

        /// <summary>
        /// Runs once before first use. Any failure, including failure to create the sync directory
        /// after a successful load, sets the filter list to null, so filtering quietly switches off
        /// instead of breaking the type.
        /// </summary>
        static GameSaveDirectoryService()
        {
            try
            {
                _filterFiles = XmlHelper.DeserializeFromFile<GameSaveFilterFiles>(ConstantResource.GameSaveFilterFilePath);
                if (!Directory.Exists(ConstantResource.GameSaveSyncDirectory))
                {
                    Directory.CreateDirectory(ConstantResource.GameSaveSyncDirectory);
                }
            }
            catch
            {
                _filterFiles = null;
            }
        }

        /// <summary>
        /// Turns a wildcard rule into a case-insensitive regex tested against a path relative to
        /// the save folder. For example "*.sav|config.ini" becomes "(.*)\.sav$|config\.ini$".
        /// Because the regex is not anchored at the start, "saves\slot1.sav" matches, and so does
        /// any path that ends in "config.ini". Both separators in a rule become an escaped
        /// backslash, so "a/b.dat" matches the Windows path "a\b.dat".
        /// </summary>
        private static bool IsDefinedFiles(string fileName, string rule)
        {
            // The order of the replacements matters. Backslashes are escaped first so later
            // inserted escapes are not doubled, "|" gets "$" so every alternative is end-anchored,
            // and "." is escaped before "*" becomes "(.*)" so the inserted dot stays a wildcard.
            Regex regex = new Regex(rule.Replace("\\", "\\\\").Replace("/", "\\\\").Replace("*.*", "*").Replace("|", "$|")
                .Replace(".", "\\.")
                .Replace("*", "(.*)") + "$", RegexOptions.IgnoreCase);
            if (regex.Match(fileName).Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same translation as IsDefinedFiles; the two differ only in how callers use the
        /// result, as an exclusion rather than an inclusion.
        /// </summary>
        private static bool IsExcludedFiles(string fileName, string rule)
        {
            Regex regex = new Regex(rule.Replace("\\", "\\\\").Replace("/", "\\\\").Replace("*.*", "*").Replace("|", "$|")
                .Replace(".", "\\.")
                .Replace("*", "(.*)") + "$", RegexOptions.IgnoreCase);
            if (regex.Match(fileName).Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each filter name is used as a raw regex with only "$" appended, so the names are
        /// expected to be written in regex syntax, not wildcards.
        /// </summary>
        private static bool IsFilterFiles(string fileName)
        {
            if (_filterFiles != null)
            {
                foreach (GameSaveFilterFile filterFile in _filterFiles)
                {
                    Regex regex = new Regex(filterFile.Name + "$", RegexOptions.IgnoreCase);
                    if (regex.Match(fileName).Success)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Result is true as soon as one save path already exists or can be created. Later paths
        /// are neither checked nor created. A null path list, or paths that all fail to be created,
        /// give false.
        /// </summary>
        public static async Task<bool> GetDownloadDirectoryAsync(GameSave game)
        {
            return await Task.Factory.StartNew(delegate
            {
                bool result = false;
                if (game.GameSavesPath == null)
                {
                    return result;
                }
                foreach (GameSavePathInfo item in game.GameSavesPath)
                {
                    if (!Directory.Exists(item.FullPath))
                    {
                        try
                        {
                            // Only the first missing folder that can be created is made; the loop
                            // then stops.
                            Directory.CreateDirectory(item.FullPath);
                            result = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] IsExistDownloadDirectory Exception: " + ex.ToString(), null, true);
                        }
                    }
                    else
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Temp folder is "&lt;base&gt;\&lt;ConverterName&gt;_Temp". The base is the first
        /// AbsoluteSpecialPath that exists on disk, or the sync directory when none does. Any
        /// exception, such as a null GameSavesPath, is swallowed and leaves the result null, which
        /// callers treat as "nothing to stage".
        /// </summary>
        public static string GetGameTempDirectory(GameSave game)
        {
            string tempDirectory = null;
            try
            {
                foreach (GameSavePathInfo item in game.GameSavesPath)
                {
                    if (Directory.Exists(item.AbsoluteSpecialPath))
                    {
                        tempDirectory = item.AbsoluteSpecialPath;
                        break;
                    }
                }
                if (tempDirectory == null)
                {
                    tempDirectory = ConstantResource.GameSaveSyncDirectory;
                }
                tempDirectory = Path.Combine(tempDirectory, string.Format("{0}_Temp", game.ConverterName));
            }
            catch (Exception)
            {
            }
            return tempDirectory;
        }

        /// <summary>
        /// Same selection as GetGameTempDirectory, run on a worker task.
        /// </summary>
        public static async Task<string> GetGameTempDirectoryAsync(GameSave game)
        {
            return await Task.Factory.StartNew(delegate
            {
                string path = null;
                try
                {
                    foreach (GameSavePathInfo item in game.GameSavesPath)
                    {
                        if (Directory.Exists(item.AbsoluteSpecialPath))
                        {
                            path = item.AbsoluteSpecialPath;
                            break;
                        }
                    }
                    if (path == null)
                    {
                        path = ConstantResource.GameSaveSyncDirectory;
                    }
                    path = Path.Combine(path, string.Format("{0}_Temp", game.ConverterName));
                }
                catch (Exception)
                {
                }
                return path;
            });
        }

        /// <summary>
        /// Sums GetDirectorySize over every save path with its own include and exclude rules. An
        /// exception returns the partial total gathered so far, not zero.
        /// </summary>
        public static long GetDirectoryCollectionSize(IEnumerable<GameSavePathInfo> gameDirectory, IEnumerable<GameSaveRegInfo> registryDirectory)
        {
            long num = 0L;
            try
            {
                if (gameDirectory.Count() != 0)
                {
                    foreach (GameSavePathInfo item in gameDirectory)
                    {
                        num += GetDirectorySize(item.FullPath, item.DefinedFiles, item.ExcludedFiles);
                    }
                }
            }
            catch (Exception)
            {
                return num;
            }
            return num;
        }

        /// <summary>
        /// Awaits each folder in turn, so folders are measured one after another, not in parallel.
        /// On an exception the partial sum is returned.
        /// </summary>
        public static async Task<long> GetDirectoryCollectionSizeAsync(IEnumerable<GameSavePathInfo> gameDirectory, IEnumerable<GameSaveRegInfo> registryDirectory)
        {
            long allsize = 0L;
            try
            {
                if (gameDirectory.Count() != 0)
                {
                    foreach (GameSavePathInfo item in gameDirectory)
                    {
                        allsize += await GetDirectorySizeAsync(item.FullPath, item.DefinedFiles, item.ExcludedFiles);
                    }
                    return allsize;
                }
                return allsize;
            }
            catch (Exception)
            {
                return allsize;
            }
        }

        /// <summary>
        /// Sums the length of matching files under folderpath. The top-level files are checked
        /// here, and each subfolder goes to GetFilesSize with the same root, so the rules always
        /// see paths relative to folderpath. A missing folder, or an unreadable part of the tree,
        /// adds nothing instead of failing.
        /// </summary>
        public static long GetDirectorySize(string folderpath, string defineFiles = null, string excludeFiles = null)
        {
            long num = 0L;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folderpath);
                if (directoryInfo.Exists)
                {
                    try
                    {
                        foreach (FileInfo item in directoryInfo.EnumerateFiles())
                        {
                            if (item.Exists)
                            {
                                // For folderpath "C:\Saves" and file "C:\Saves\slot1.sav" this
                                // gives "\slot1.sav"; TrimStart below turns it into "slot1.sav"
                                // before matching. The result is the same whether or not
                                // folderpath ends in a separator.
                                string relativePath = item.FullName.Substring(folderpath.Length);
                                // A file counts only when it is not excluded, matches the include
                                // rule (or there is none), and is not on the global filter list.
                                if ((string.IsNullOrEmpty(excludeFiles) || !IsExcludedFiles(relativePath.TrimStart('/', '\\'), excludeFiles)) && (string.IsNullOrEmpty(defineFiles) || IsDefinedFiles(relativePath.TrimStart('/', '\\'), defineFiles)) && !IsFilterFiles(relativePath.TrimStart('/', '\\')))
                                {
                                    num += item.Length;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        foreach (DirectoryInfo item2 in directoryInfo.EnumerateDirectories())
                        {
                            num += GetFilesSize(item2, folderpath, defineFiles, excludeFiles);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return num;
        }

        /// <summary>
        /// Same logic and result as GetDirectorySize.
        /// </summary>
        public static async Task<long> GetDirectorySizeAsync(string folderpath, string defineFiles = null, string excludeFiles = null)
        {
            long size = 0L;
            try
            {
                DirectoryInfo folder = new DirectoryInfo(folderpath);
                if (folder.Exists)
                {
                    try
                    {
                        foreach (FileInfo file in folder.EnumerateFiles())
                        {
                            if (file.Exists)
                            {
                                string path = file.FullName.Substring(folderpath.Length);
                                if ((string.IsNullOrEmpty(excludeFiles) || !IsExcludedFiles(path.TrimStart('/', '\\'), excludeFiles)) && (string.IsNullOrEmpty(defineFiles) || IsDefinedFiles(path.TrimStart('/', '\\'), defineFiles)) && !IsFilterFiles(path.TrimStart('/', '\\')))
                                {
                                    size += file.Length;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        IEnumerable<DirectoryInfo> subfolders = folder.EnumerateDirectories();
                        foreach (DirectoryInfo item in subfolders)
                        {
                            size += GetFilesSize(item, folderpath, defineFiles, excludeFiles);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return size;
        }

        /// <summary>
        /// Returns the full path and UTC write time of the newest matching file across all save
        /// folders, or null when none is found or an exception occurs.
        /// </summary>
        public static async Task<Tuple<string, DateTime?>> GetDirectoryCollectionModifyTimeAsync(IEnumerable<GameSavePathInfo> gameDirectory, IEnumerable<GameSaveRegInfo> registryDirectory)
        {
            Tuple<string, DateTime?> dt = null;
            try
            {
                Tuple<string, DateTime?> time;
                if (gameDirectory.Count() != 0)
                {
                    foreach (GameSavePathInfo item in gameDirectory)
                    {
                        UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[testtest] folder=" + item.FullPath + " DefinedFiles=" + item.DefinedFiles + "ExcludedFiles=" + item.ExcludedFiles, null, true);
                        time = await GetDirectoryLastModifyTimeAsync(item.FullPath, item.DefinedFiles, item.ExcludedFiles);
                        if (time != null)
                        {
                            UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[time] file=" + time.Item1 + " time=" + time.Item2, null, true);
                            // A later folder replaces the current pick only when its time is
                            // strictly newer. For example, folders at 10:00 and 10:00 keep the
                            // first, while 10:00 then 10:05 picks the second.
                            if (dt != null && !(dt.Item2 < time.Item2))
                            {
                                continue;
                            }
                            dt = time;
                        }
                    }
                    return dt;
                }
                return dt;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the whole tree, applies the same include, exclude and filter rules as the size
        /// methods, and keeps the file with the latest LastWriteTimeUtc. It yields null for a
        /// missing or empty folder, since GetAllFileInfos then returns an empty list.
        /// </summary>
        public static async Task<Tuple<string, DateTime?>> GetDirectoryLastModifyTimeAsync(string folderpath, string defineFiles = null, string excludeFiles = null)
        {
            return await Task.Factory.StartNew(delegate
            {
                Tuple<string, DateTime?> currentItem = null;
                try
                {
                    foreach (FileInfo item in GetAllFileInfos(new DirectoryInfo(folderpath)))
                    {
                        string relativePath = item.FullName.Substring(folderpath.Length);
                        if ((string.IsNullOrEmpty(excludeFiles) || !IsExcludedFiles(relativePath.TrimStart('/', '\\'), excludeFiles)) && (string.IsNullOrEmpty(defineFiles) || IsDefinedFiles(relativePath.TrimStart('/', '\\'), defineFiles)) && !IsFilterFiles(relativePath.TrimStart('/', '\\')))
                        {
                            DateTime? dateTime = null;
                            if (!dateTime.HasValue || dateTime < item.LastWriteTimeUtc)
                            {
                                dateTime = item.LastWriteTimeUtc;
                            }
                            // Strict comparison: among files with equal times, the first one in
                            // depth-first order wins.
                            if (dateTime.HasValue && (currentItem == null || currentItem.Item2 < dateTime))
                            {
                                currentItem = new Tuple<string, DateTime?>(item.FullName, dateTime);
                            }
                        }
                    }
                    return currentItem;
                }
                catch
                {
                    return currentItem;
                }
            });
        }

        /// <summary>
        /// Builds the upload package and returns the temp folder, or the zip path when bFile is
        /// true. It returns an empty string when a copy fails or an exception occurs, and null when
        /// the game has no save paths and bFile is false. With bFile true and no save paths,
        /// Path.Combine on a null path throws, so the result is an empty string.
        /// </summary>
        public static async Task<string> CreateUploadDirectoryAsync(CurrentSyncGame currentGame, bool bFile = false)
        {
            return await Task.Factory.StartNew(delegate
            {
                string path = null;
                try
                {
                    if (currentGame.game.GameSavesPath != null)
                    {
                        path = GetGameTempDirectory(currentGame.game);
                        // Deleting the whole temp folder first clears leftovers from an earlier
                        // run. Without this, CreateFromDirectory below would fail because the zip
                        // it writes already exists.
                        DeleteDirectory(path);
                    }
                    if (path != null)
                    {
                        // Staging root. Every save path and the registry folder go under it, and
                        // its contents become the root of the zip.
                        string path2 = Path.Combine(path, currentGame.game.ConverterName);
                        foreach (GameSavePathInfo item in currentGame.game.GameSavesPath)
                        {
                            if (Directory.Exists(item.FullPath))
                            {
                                // Each save path gets a folder named by the current tick count.
                                // The loop bumps the count until the name is free, so two paths
                                // staged within one tick still get separate folders.
                                long ticks = DateTime.Now.Ticks;
                                string saveFolder = Path.Combine(path2, ticks.ToString());
                                while (Directory.Exists(saveFolder))
                                {
                                    saveFolder = Path.Combine(path2, (++ticks).ToString());
                                }
                                Directory.CreateDirectory(saveFolder);
                                if (!DeepCopy(new DirectoryInfo(item.FullPath), new DirectoryInfo(saveFolder), item.DefinedFiles, item.ExcludedFiles))
                                {
                                    UtilityHelper.PrintLog($"Local copy error: {currentGame.game.GameName}", null, false);
                                    return string.Empty;
                                }
                                // The descriptor written next to the copied files lets
                                // CoverGameSavesDirectoryAsync map the folder back to a local save
                                // path on download.
                                XmlHelper.Serialize(Path.Combine(saveFolder, "CloudSavePath.txt"), item);
                            }
                        }
                        if (currentGame.game.GameRegistyPath != null)
                        {
                            string registryFolder = Path.Combine(path2, "registry");
                            if (!Directory.Exists(registryFolder))
                            {
                                Directory.CreateDirectory(registryFolder);
                            }
                            foreach (GameSaveRegInfo item2 in currentGame.game.GameRegistyPath)
                            {
                                // File names come from the tick count. The two-second wait after
                                // each export means the next name's count is always later, so one
                                // export cannot overwrite another.
                                string registryFile = Path.Combine(registryFolder, $"{DateTime.Now.Ticks.ToString()}.reg");
                                RegistryService.ExportResstry(item2.ToString(), registryFile);
                                Task.Delay(2000).Wait();
                            }
                        }
                        // No compression is used, and the base folder is left out, so the zip root
                        // holds the numbered folders and "registry" directly, which is the layout
                        // CoverGameSavesDirectoryAsync expects.
                        ZipFile.CreateFromDirectory(Path.Combine(path, currentGame.game.ConverterName), Path.Combine(path, $"{currentGame.game.ConverterName}.zip"), CompressionLevel.NoCompression, includeBaseDirectory: false);
                        // The staging tree is removed once zipped, so only the zip and the XML
                        // sync record remain in the temp folder.
                        DeleteDirectory(Path.Combine(path, currentGame.game.ConverterName));
                        string path3 = Path.Combine(path, $"{currentGame.game.ConverterName}.xml");
                        if (File.Exists(path3))
                        {
                            File.Delete(path3);
                        }
                        // The sync record stores modify times, time zone, size and local hash next
                        // to the zip, with the upload time taken now.
                        XmlHelper.Serialize(path3, new GameSaveSyncInfo(null, currentGame.game.ConverterName, currentGame.timeDetail.modifyTimeUTC, currentGame.timeDetail.modifyTimeLocalStr, DateTime.Now, currentGame.timeDetail.timeZoneID, currentGame.game.TotalBytes, currentGame.timeDetail.localFileMD5));
                    }
                    UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] create temp upload directory: " + path, null, true);
                    if (bFile)
                    {
                        path = Path.Combine(path, $"{currentGame.game.ConverterName}.zip");
                        return path;
                    }
                    return path;
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] create temp upload directory error: " + ex.ToString(), null, true);
                    return string.Empty;
                }
            });
        }

        /// <summary>
        /// Extracts "&lt;ConverterName&gt;.zip" inside tempPath and writes its contents over the
        /// local save folders. Every packaged folder is checked first against the game's save
        /// paths, and the first mismatch returns false before anything local changes. tempPath is
        /// deleted afterwards whether the call succeeded or failed.
        /// </summary>
        public static async Task<bool> CoverGameSavesDirectoryAsync(GameSave game, string tempPath)
        {
            bool res = await Task.Factory.StartNew(delegate
            {
                try
                {
                    string zipPath = Path.Combine(tempPath, $"{game.ConverterName}.zip");
                    // Extraction goes into tempPath itself, next to the zip, so the numbered
                    // folders become direct subfolders enumerated below.
                    ZipFile.ExtractToDirectory(zipPath, tempPath);
                    File.Delete(zipPath);
                    DirectoryInfo tempPathInfo = new DirectoryInfo(tempPath);
                    IEnumerable<DirectoryInfo> enumerable = tempPathInfo.EnumerateDirectories();
                    // Validation pass: each non-registry folder's descriptor must map to a local
                    // path through GetGameSavesFullPath; otherwise the known paths are logged and
                    // the call fails.
                    foreach (DirectoryInfo item in enumerable)
                    {
                        if (item.Name != "registry")
                        {
                            string path = Path.Combine(item.FullName, "CloudSavePath.txt");
                            GameSavePathInfo gameSavePathInfo = new GameSavePathInfo(string.Empty, string.Empty, string.Empty, string.Empty);
                            gameSavePathInfo = XmlHelper.DeserializeFromFile<GameSavePathInfo>(path);
                            if (GetGameSavesFullPath(gameSavePathInfo, game) == null)
                            {
                                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] Cover Game saves, target folder not exist 0! | " + item.FullName, null, true);
                                GameSavePathInfo[] array = game.GameSavesPath.ToArray();
                                foreach (GameSavePathInfo gameSavePathInfo2 in array)
                                {
                                    UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[gamesaves] CoverGameSavesDirectory | fullpath=" + gameSavePathInfo2.FullPath + " absolution=" + gameSavePathInfo2.AbsoluteSpecialPath, null, true);
                                }
                                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "fullpath=" + gameSavePathInfo.FullPath + " absolution=" + gameSavePathInfo.AbsoluteSpecialPath, null, true);
                                return false;
                            }
                        }
                    }
                    // Apply pass, in folder enumeration order. Registry files are imported with a
                    // pause after each, and each save folder is copied onto its mapped local path.
                    foreach (DirectoryInfo item2 in enumerable)
                    {
                        if (item2.Name == "registry")
                        {
                            foreach (FileInfo item3 in item2.EnumerateFiles())
                            {
                                RegistryService.ImportRegistrySilent(item3.FullName);
                                Task.Delay(2000).Wait();
                            }
                            continue;
                        }
                        string path2 = Path.Combine(item2.FullName, "CloudSavePath.txt");
                        GameSavePathInfo gameSavePathInfo3 = new GameSavePathInfo(string.Empty, string.Empty, string.Empty, string.Empty);
                        gameSavePathInfo3 = XmlHelper.DeserializeFromFile<GameSavePathInfo>(path2);
                        string gameSavesFullPath = GetGameSavesFullPath(gameSavePathInfo3, game);
                        if (gameSavesFullPath != null)
                        {
                            // The descriptor is deleted before copying so it does not end up among
                            // the game's save files.
                            File.Delete(path2);
                            try
                            {
                                Directory.CreateDirectory(gameSavesFullPath);
                            }
                            catch (Exception ex)
                            {
                                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] Cover Game saves, target folder not exist 1! | Exception: " + ex.ToString(), null, true);
                                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + game.GameSavesPath.ToString(), null, true);
                                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + gameSavePathInfo3.ToString(), null, true);
                                return false;
                            }
                            // Removing the files that match the include rule first means files
                            // missing from the downloaded save do not survive in the local folder.
                            // Files outside the rule are left alone.
                            DeleteDefineFiles(gameSavesFullPath, gameSavePathInfo3.DefinedFiles);
                            // Copied without rules, since the package already holds only the files
                            // that passed them at upload.
                            if (DeepCopy(new DirectoryInfo(item2.FullName), new DirectoryInfo(gameSavesFullPath)))
                            {
                                continue;
                            }
                            return false;
                        }
                        // A folder that no longer maps to a save path fails the call here, after
                        // earlier folders may already have been written.
                        return false;
                    }
                    return true;
                }
                catch (Exception ex2)
                {
                    UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] Cover Game saves error! | Exception: " + ex2.ToString(), null, true);
                    return false;
                }
            });
            bool theRet = res;
            await DeleteDirectoryAsync(tempPath);
            return theRet;
        }

        /// <summary>
        /// Maps a packaged save path to the local folder. Entries with a SpecialPath match on
        /// SpecialPath and Path and return the local FullPath, so a save made under another user
        /// profile lands in this machine's equivalent folder. Entries without one must match
        /// FullPath exactly. Returns null when nothing matches.
        /// </summary>
        public static string GetGameSavesFullPath(GameSavePathInfo cloudSave, GameSave game)
        {
            foreach (GameSavePathInfo item in game.GameSavesPath)
            {
                if (!string.IsNullOrEmpty(item.SpecialPath))
                {
                    if (item.SpecialPath == cloudSave.SpecialPath && item.Path == cloudSave.Path)
                    {
                        return item.FullPath;
                    }
                }
                else if (item.FullPath == cloudSave.FullPath)
                {
                    return cloudSave.FullPath;
                }
            }
            return null;
        }

        /// <summary>
        /// Same matching as GetGameSavesFullPath, run on a worker task.
        /// </summary>
        public static async Task<string> GetGameSavesFullPathAsync(GameSavePathInfo cloudSave, GameSave game)
        {
            return await Task.Factory.StartNew(delegate
            {
                foreach (GameSavePathInfo item in game.GameSavesPath)
                {
                    if (!string.IsNullOrEmpty(item.SpecialPath))
                    {
                        if (item.SpecialPath == cloudSave.SpecialPath && item.Path == cloudSave.Path)
                        {
                            return item.FullPath;
                        }
                    }
                    else if (item.FullPath == cloudSave.FullPath)
                    {
                        return cloudSave.FullPath;
                    }
                }
                return null;
            });
        }

        /// <summary>
        /// Sets every file to Normal first, clearing read-only flags that would make the recursive
        /// delete fail. A missing path or any other error is only logged.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                foreach (FileInfo allFileInfo in GetAllFileInfos(directoryInfo))
                {
                    allFileInfo.Attributes = FileAttributes.Normal;
                }
                directoryInfo.Delete(recursive: true);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] DeleteDirectoryAsync|Exception: " + ex.ToString(), null, true);
            }
        }

        /// <summary>
        /// Same as DeleteDirectory, run on a worker task, with errors only logged.
        /// </summary>
        public static async Task DeleteDirectoryAsync(string path)
        {
            await Task.Factory.StartNew(delegate
            {
                try
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    foreach (FileInfo allFileInfo in GetAllFileInfos(directoryInfo))
                    {
                        allFileInfo.Attributes = FileAttributes.Normal;
                    }
                    directoryInfo.Delete(recursive: true);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] DeleteDirectoryAsync|Exception: " + ex.ToString(), null, true);
                }
            });
        }

        /// <summary>
        /// Deletes every file under folderpath whose relative path matches define. An empty or null
        /// define deletes nothing, and errors are swallowed.
        /// </summary>
        public static void DeleteDefineFiles(string folderpath, string define)
        {
            try
            {
                foreach (FileInfo allFileInfo in GetAllFileInfos(new DirectoryInfo(folderpath)))
                {
                    string path = allFileInfo.FullName.Substring(folderpath.Length);
                    if (!string.IsNullOrEmpty(define) && IsDefinedFiles(path.TrimStart('/', '\\'), define))
                    {
                        allFileInfo.Delete();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as DeleteDefineFiles, run on a worker task.
        /// </summary>
        public static async Task DeleteDefineFilesAsync(string folderpath, string define)
        {
            await Task.Factory.StartNew(delegate
            {
                try
                {
                    foreach (FileInfo allFileInfo in GetAllFileInfos(new DirectoryInfo(folderpath)))
                    {
                        string path = allFileInfo.FullName.Substring(folderpath.Length);
                        if (!string.IsNullOrEmpty(define) && IsDefinedFiles(path.TrimStart('/', '\\'), define))
                        {
                            allFileInfo.Delete();
                        }
                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Copies matching files from source to target, keeping their relative layout, and returns
        /// false on the first failure. Files copied before a failure stay in place.
        /// </summary>
        public static bool DeepCopy(DirectoryInfo source, DirectoryInfo target, string defineFiles = null, string excludeFiles = null)
        {
            try
            {
                // The free-space check uses the unfiltered size of the whole source, and the free
                // space of the drive holding target's root.
                long directorySize = GetDirectorySize(source.FullName);
                DriveInfo driveInfo = new DriveInfo(target.Root.Name);
                if (directorySize > driveInfo.TotalFreeSpace)
                {
                    UtilityHelper.PrintLog("Local Space not enough", null, false);
                    return false;
                }
                foreach (FileInfo allFileInfo in GetAllFileInfos(source))
                {
                    // Not trimmed, so it starts with a separator and can be appended straight to
                    // target.FullName. For example "C:\Saves\a\b.sav" under "C:\Saves" gives
                    // "\a\b.sav", copied to "<target>\a\b.sav".
                    string relativePath = allFileInfo.FullName.Substring(source.FullName.Length);
                    if ((!string.IsNullOrEmpty(excludeFiles) && IsExcludedFiles(relativePath.TrimStart('/', '\\'), excludeFiles)) || (!string.IsNullOrEmpty(defineFiles) && !IsDefinedFiles(relativePath.TrimStart('/', '\\'), defineFiles)) || IsFilterFiles(relativePath.TrimStart('/', '\\')))
                    {
                        continue;
                    }
                    string targetPath = target.FullName + relativePath;
                    // The part of the target path before the file name, such as "<target>\a\", is
                    // created on demand.
                    string fullName = targetPath.Substring(0, targetPath.LastIndexOf(allFileInfo.Name));
                    if (!Directory.Exists(fullName))
                    {
                        Directory.CreateDirectory(fullName);
                    }
                    try
                    {
                        allFileInfo.CopyTo(targetPath, overwrite: true);
                    }
                    catch
                    {
                        UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] DeepCopyAsync|copy file error: " + targetPath, null, true);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex2)
            {
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] DeepCopyAsync|Exception: " + ex2.ToString(), null, true);
                return false;
            }
        }

        /// <summary>
        /// Same filtering and layout as DeepCopy, but with no free-space check and no result. The
        /// first error stops the copy and is only logged, so callers cannot tell partial success
        /// from full success.
        /// </summary>
        public static async Task DeepCopyAsync(DirectoryInfo source, DirectoryInfo target, string defineFiles = null, string excludeFiles = null)
        {
            await Task.Factory.StartNew(delegate
            {
                try
                {
                    foreach (FileInfo allFileInfo in GetAllFileInfos(source))
                    {
                        string relativePath = allFileInfo.FullName.Substring(source.FullName.Length);
                        if ((string.IsNullOrEmpty(excludeFiles) || !IsExcludedFiles(relativePath.TrimStart('/', '\\'), excludeFiles)) && (string.IsNullOrEmpty(defineFiles) || IsDefinedFiles(relativePath.TrimStart('/', '\\'), defineFiles)) && !IsFilterFiles(relativePath.TrimStart('/', '\\')))
                        {
                            string targetPath = target.FullName + relativePath;
                            string fullName = targetPath.Substring(0, targetPath.LastIndexOf(allFileInfo.Name));
                            if (!Directory.Exists(fullName))
                            {
                                Directory.CreateDirectory(fullName);
                            }
                            allFileInfo.CopyTo(targetPath, overwrite: true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] DeepCopyAsync|Exception: " + ex.ToString(), null, true);
                }
            });
        }

        /// <summary>
        /// Copy errors are swallowed, so completion of the task does not mean the file was copied.
        /// </summary>
        public static async Task CopyFileAsync(string sourceFile, string targetFile, bool bOverWrite = true)
        {
            await Task.Factory.StartNew(delegate
            {
                try
                {
                    File.Copy(sourceFile, targetFile, bOverWrite);
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Inserts or replaces the entry for gameName in "&lt;sync
        /// directory&gt;&lt;account&gt;.xml". The path is formed by plain string concatenation, not
        /// Path.Combine. A missing or unreadable file starts from an empty list, and an empty
        /// account writes nothing.
        /// </summary>
        public static void SaveKelBindTime(string account, string gameName, DateTime? time, string md5)
        {
            if (string.IsNullOrEmpty(account))
            {
                return;
            }
            try
            {
                string fileName = ConstantResource.GameSaveSyncDirectory + account + ".xml";
                if (!Directory.Exists(ConstantResource.GameSaveSyncDirectory))
                {
                    Directory.CreateDirectory(ConstantResource.GameSaveSyncDirectory);
                }
                List<BindTimeData> list = new List<BindTimeData>();
                try
                {
                    list = XmlHelper.DeserializeFromFile<List<BindTimeData>>(fileName);
                }
                catch
                {
                }
                bool flag = false;
                // Only the first entry with this game name is replaced; a new entry is appended
                // when none matches.
                for (int i = 0; i < list.Count(); i++)
                {
                    if (list[i].GameName == gameName)
                    {
                        flag = true;
                        list[i] = new BindTimeData(gameName, time, md5);
                        break;
                    }
                }
                if (!flag)
                {
                    list.Add(new BindTimeData(gameName, time, md5));
                }
                XmlHelper.Serialize(fileName, list);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the stored entry for gameName, or an entry with null time and hash when the file
        /// is missing, unreadable or has no such game.
        /// </summary>
        public static BindTimeData GetKelBindTime(string account, string gameName)
        {
            BindTimeData result = new BindTimeData(gameName, null, null);
            string fileName = ConstantResource.GameSaveSyncDirectory + account + ".xml";
            List<BindTimeData> list = new List<BindTimeData>();
            try
            {
                list = XmlHelper.DeserializeFromFile<List<BindTimeData>>(fileName);
                for (int i = 0; i < list.Count(); i++)
                {
                    if (list[i].GameName == gameName)
                    {
                        result = list[i];
                        break;
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Returns the MD5 of the file as 32 uppercase hex characters. It returns "-1" when the
        /// hash provider cannot be created, and null on any other error, which is logged.
        /// </summary>
        public static async Task<string> GetFileMd5Async(string filename)
        {
            return await Task.Factory.StartNew(delegate
            {
                try
                {
                    FileStream fileStream = null;
                    MD5CryptoServiceProvider mD5CryptoServiceProvider;
                    try
                    {
                        mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
                    }
                    catch
                    {
                        return "-1";
                    }

                    // Double quotes are stripped from the name, and FileShare.ReadWrite lets the
                    // file be hashed while another process still has it open for writing.
                    using (mD5CryptoServiceProvider)
                    using (fileStream = new FileStream(filename.Replace("\"", ""), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] value = mD5CryptoServiceProvider.ComputeHash(fileStream);
                        fileStream.Close();
                        return BitConverter.ToString(value).Replace("-", "");
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] GetFileMd5Async|Exception: " + ex.ToString() + " | " + filename, null, true);
                    return null;
                }
            });
        }

        /// <summary>
        /// Directory.Delete without recursion removes the folder only when it is empty. Any failure
        /// is ignored.
        /// </summary>
        public static void DeleteMigrateLocalXmlPath()
        {
            try
            {
                Directory.Delete(ConstantResource.GameSaveXmlDirectory);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same non-recursive delete as DeleteMigrateLocalXmlPath, run on a worker task.
        /// </summary>
        public static async Task DeleteMigrateLocalXmlPathAsync()
        {
            await Task.Factory.StartNew(delegate
            {
                try
                {
                    Directory.Delete(ConstantResource.GameSaveXmlDirectory);
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// No compression, and the base folder is left out. Exceptions are not caught, so they
        /// surface to the awaiting caller.
        /// </summary>
        private static async Task ZipFileAsync(string sourcePath, string targetPath)
        {
            await Task.Factory.StartNew(delegate
            {
                ZipFile.CreateFromDirectory(sourcePath, targetPath, CompressionLevel.NoCompression, includeBaseDirectory: false);
            });
        }

        /// <summary>
        /// Extraction fails when targetPath already holds files of the same names, and that
        /// exception surfaces to the caller.
        /// </summary>
        private static async Task UnzipFileAsync(string sourcePath, string targetPath)
        {
            await Task.Factory.StartNew(delegate
            {
                ZipFile.ExtractToDirectory(sourcePath, targetPath);
            });
        }

        /// <summary>
        /// Sums matching files anywhere under dir, building relative paths from rootPath rather
        /// than from dir, so patterns written for the top save folder also match in subfolders.
        /// </summary>
        private static long GetFilesSize(DirectoryInfo dir, string rootPath, string defineFiles, string excludeFiles)
        {
            long num = 0L;
            foreach (FileInfo item in GetAllFileInfos(dir))
            {
                if (item.Exists)
                {
                    string relativePath = item.FullName.Substring(rootPath.Length).TrimStart('/', '\\');
                    if ((string.IsNullOrEmpty(excludeFiles) || !IsExcludedFiles(relativePath, excludeFiles)) && (string.IsNullOrEmpty(defineFiles) || IsDefinedFiles(relativePath, defineFiles)) && !IsFilterFiles(relativePath))
                    {
                        num += item.Length;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Collects all files depth-first: a folder's own files come before those of its
        /// subfolders. Folders that cannot be read add nothing instead of failing, and a missing
        /// folder gives an empty list.
        /// </summary>
        private static IEnumerable<FileInfo> GetAllFileInfos(DirectoryInfo dir)
        {
            List<FileInfo> list = new List<FileInfo>();
            try
            {
                foreach (FileInfo item in dir.EnumerateFiles())
                {
                    list.Add(item);
                }
            }
            catch
            {
            }
            try
            {
                foreach (DirectoryInfo item2 in dir.EnumerateDirectories())
                {
                    list.AddRange(GetAllFileInfos(item2));
                }
            }
            catch
            {
            }
            return list;
        }

        /// <summary>
        /// Runs the full-tree walk on the thread pool and returns the same list as GetAllFileInfos.
        /// </summary>
        private static async Task<IEnumerable<FileInfo>> GetAllFileInfosTask(DirectoryInfo dir)
        {
            return await Task.Run(delegate
            {
                return GetAllFileInfos(dir);
            });
        }
    }
}
