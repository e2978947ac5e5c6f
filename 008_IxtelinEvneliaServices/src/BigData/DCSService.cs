/*
 * Gathers data through a set of detect modules, caches it as Avro files under per-login folders,
 * and periodically regroups, merges and uploads the older caches. Initlize creates a
 * DataCaptureService for a user and points each module at an l_{guid}\m_{id} folder inside the
 * cache directory. Start runs one merge-and-upload pass at once and then one every hour from a
 * static timer. A pass moves files from every login folder except the current session's into
 * merged_{uid} folders, keyed by the uid read from Avro metadata, and combines files of the same
 * name into one. It then uploads and deletes the files in all non-current folders. Static flags
 * keep passes from overlapping, and Stop flushes module data to files.
 */
using Ixtelin.DCS;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services.BigData.Modules;
using Ixtelin.Evnelia.Services.System;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixtelin.Evnelia.Model.System;
using System.IO;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Services.Helper;
using System.Timers;

namespace Ixtelin.Evnelia.Services.BigData
{
    public class DCSService
    {
        /// <summary>
        /// Hourly timer: 1000 ms × 60 × 60 = 3,600,000 ms. Start starts it and Stop disables it.
        /// </summary>
        static Timer timer = new Timer(1000 * 60 * 60);
        /// <summary>
        /// Capture client created per user in Initlize. All modules share it, and it is also used
        /// here to read metadata, (de)serialize files and upload them.
        /// </summary>
        static DataCaptureService dcs;
        /// <summary>
        /// Uid of the current login. Initlize returns early when it is called again with the same
        /// uid, so the modules are not rebuilt.
        /// </summary>
        static string latestUID;
        /// <summary>
        /// Random id of the current session. It names the l_{guid} folder that merge and upload
        /// skip, because the modules of this session write there.
        /// </summary>
        static Guid latestGuid;
        static List<IDetectModule> detectModules = new List<IDetectModule>();
        /// <summary>
        /// Reentrancy flags: a pass that finds its flag set returns at once instead of waiting.
        /// </summary>
        static bool isSerializing;
        static bool isUploading;
        static bool isMerging;
        /// <summary>
        /// Also checked inside the serialization and upload loops, so clearing it makes those loops
        /// stop early.
        /// </summary>
        static bool isRunning = false;//dcs is running flag
        static Dictionary<string, string> metas = new Dictionary<string, string>();
        public static Dictionary<string, string> Metas
        {
            get
            {
                return metas;
            }
        }

        /// <summary>
        /// Runs once before the class is first used. It wires the timer and records the entry
        /// assembly version and a device fingerprint in metas. If the fingerprint lookup fails, the
        /// error is logged and that key is left out, so type initialization does not fail.
        /// </summary>
        static DCSService()
        {
            // Elapsed fires on a thread-pool thread, and the async void pass is not awaited.
            timer.Elapsed += (s, e) => DoUploadOtherFileAsync();
            //context
            metas.Add("razercortex.version", Assembly.GetEntryAssembly().GetName().Version.ToString());
            try
            {
                var fingerPrint = Ixtelin.Evnelia.Model.System.MachineIDHelper.GetDeviceFingerPrint();
                metas.Add("ixtelin.devicefingerprint", fingerPrint);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"Bigdata set header userdevicefingerprint failed.\r\n{ex}", null, true);
            }
        }

        public DCSService()
        {
            
        }
        /// <summary>
        /// A second call while running does nothing. Otherwise it runs a pass immediately, so
        /// leftovers from earlier sessions are handled without waiting an hour, and then starts the
        /// timer.
        /// </summary>
        public static void Start()
        {
            if (isRunning)
            {
                return;
            }
            isRunning = true;
            DoUploadOtherFileAsync();
            timer.Start();
        }

        /// <summary>
        /// The timer is disabled first so no new pass starts. Module data is then serialized while
        /// isRunning is still true, because clearing it earlier would make
        /// SerializeAvroDataToFilesAsync return at its first check.
        /// </summary>
        public static async Task Stop()
        {
            if (!isRunning)
            {
                return;
            }
            if (timer.Enabled)
            {
                timer.Enabled = false;
            }
            await SerializeAvroDataToFilesAsync();
            isRunning = false;

            // Cleared so a later Start can upload again even while an aborted upload task is still
            // awaiting its current file.
            isUploading = false;
        }

        /// <summary>
        /// The cache directory is created even when uid is empty; setup is then skipped for an
        /// empty uid or the uid already in use. A new uid gets a new session guid, capture client
        /// and module set. The previous login's data stays in its old l_{guid} folder, and later
        /// passes treat that folder as another folder to merge and upload.
        /// </summary>
        public static void Initlize(string uid, string token)
        {
            if (!Directory.Exists(ConstantResource.DCSCacheDirectory))
            {
                Directory.CreateDirectory(ConstantResource.DCSCacheDirectory);
            }

            if (string.IsNullOrEmpty(uid))
            {
                return;
            }
            if (latestUID == uid)
            {
                return;
            }
            var appConfig = DataRepository.Default["AppConfig"] as Ixtelin.Evnelia.Model.System.AppConfig;
            if (appConfig != null)
            {

                var ver = new Version(appConfig.AppVersion);
            }

            latestUID = uid;
            latestGuid = Guid.NewGuid();

            var dcsAppConfig = new Ixtelin.DCS.AppConfig()
            {
                Host = Properties.Settings.Default.BigDataServer,
                S3ApiUrl = "/api/upload_uri/",
                ClientSerect = "<client-secret>",
                ClientId = "<client-id>",
                OAuthUrl = "/auth/token/",
                Port = ""
            };
            dcs = new DataCaptureService(dcsAppConfig, latestUID, token);

            DCSConfig.ReloadConfigAsync();

            // Cleared so a repeated login replaces the modules instead of adding more.
            // GetDetectModule returns the first match, so stale entries would hide the new ones.
            detectModules.Clear();

            detectModules.Add(new BasicDataDetectModule());
            detectModules.Add(new DefragDetectModule());
            detectModules.Add(new DiagnoseDetectModule());
            detectModules.Add(new GameDetectModule());
            detectModules.Add(new GameSaveDetectModule());
            detectModules.Add(new ShareDetectModule());
            detectModules.Add(new TweaksDetectModule());
            detectModules.Add(new DealsDetectModule());
            detectModules.Add(new BoostDetectModule());
            detectModules.Add(new ProfileDetectModule());
            detectModules.Add(new WindowDetectModule());
            detectModules.Add(new ApplicationLifecycleDetectModule());
            detectModules.Add(new FPSDetectModule());
            detectModules.Add(new ClientManagerDetectModule());
            detectModules.Add(new VRDetectModule());
            detectModules.Add(new GameCasterDetectModule());
            detectModules.Add(new NavigationBarDetectModule());
            detectModules.Add(new OnboardingDetectModule());
            foreach (var item in detectModules)
            {
                // Passing false only computes the path; the folder is not created here.
                var saveDirectory = GetModuleSaveDirectory(item, false);
                item.Initlize(dcs, saveDirectory);
            }
        }



        /// <summary>
        /// Linear search for the first module assignable to T in registration order, so an
        /// interface type matches its first implementer. Returns default (null for reference types)
        /// when nothing matches or before Initlize has run.
        /// </summary>
        public static T GetDetectModule<T>() where T : IDetectModule
        {
            foreach (var item in detectModules)
            {
                if (item is T)
                {
                    return (T)item;
                }
            }
            return default(T);
        }

        private static string GetModuleSaveDirectory(IDetectModule item, bool checkIOExist = true)
        {
            // Example: guid g and module Id 5 give {cache}l_g\m_5. The cache path is joined by
            // plain concatenation, so it has to end with a separator.
            var saveDirectory = $"{ConstantResource.DCSCacheDirectory}l_{latestGuid}\\m_{item.Id}";
            if (checkIOExist)
            {
                if (!Directory.Exists(saveDirectory))
                {
                    Directory.CreateDirectory(saveDirectory);
                }
            }
            return saveDirectory;
        }

        private static string GetMergeSaveDirectory(string uid, bool checkIOExist = true)
        {
            // Each merged_{uid}\ folder holds one subfolder per module folder name moved in by
            // CutData.
            var saveDirectory = $"{ConstantResource.DCSCacheDirectory}merged_{uid}\\";
            if (checkIOExist)
            {
                if (!Directory.Exists(saveDirectory))
                {
                    Directory.CreateDirectory(saveDirectory);
                }
            }
            return saveDirectory;
        }

        /// <summary>
        /// Serializes each module's buffered data in order. A failing module is logged and the rest
        /// continue. The method stops partway through, clearing its flag, if isRunning is cleared
        /// during the loop.
        /// </summary>
        private static async Task SerializeAvroDataToFilesAsync()
        {
            if (isSerializing)
            {
                return;
            }
            isSerializing = true;
            string saveDirectory = null;
            foreach (var item in detectModules)
            {
                if (!isRunning)
                {
                    isSerializing = false;
                    return;
                }
                try
                {
                    await item.SerializeAvroDataToFileAync();
                    UtilityHelper.PrintLog($"SerializeAvroDataToFileAync Success {item.Directory} ", null, false);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog($"SerializeAvroDataToFileAync Failed, saveDirectory:{saveDirectory}\r\n{ex}", null, true);
                }
            }
            isSerializing = false;
        }

        private static async void DoUploadOtherFileAsync()
        {
            // Merge runs before upload so that files moved into merged_ folders during this pass
            // are combined before they are sent. Merge catches its own exceptions.
            await Merge();

            try
            {
                await UploadOtherFileAsync(latestGuid);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"UploadDCSFile Failed {ex.Message}  ", null, true);
            }
        }

        /// <summary>
        /// The flag stops timer and Start passes from merging at the same time. Exceptions are
        /// caught, so the flag is always cleared.
        /// </summary>
        private static async Task Merge()
        {
            if (isMerging)
            {
                return;
            }
            isMerging = true;
            try
            {
                // Files are moved out of older login folders first. MergeToSignleFile then
                // combines same-named files inside every merged_ folder, including those just
                // filled.
                await MoveAvros(latestGuid);
                await MergeToSignleFile();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"MergeAvros Failed {ex.Message}  ", null, true);
            }
            isMerging = false;
        }

        private static Task UploadOtherFileAsync(Guid excludeGuid)
        {
            // Walks the directories on the thread pool. Task.Run unwraps the inner task, so the
            // returned task finishes when the upload walk finishes.
            return Task.Run(() =>
            {
                return UploadOtherFile(excludeGuid);
            });
        }

        /// <summary>
        /// Rate-limited by the last upload time stored in the app config. For example, with
        /// BigDataUploadInterval 24 and a last upload 3 hours ago, the method returns without
        /// uploading. A recorded time in the future is ignored and the upload goes ahead.
        /// </summary>
        private static async Task UploadOtherFile(Guid excludeGuid)
        {
            var loginDirectories = Directory.GetDirectories(ConstantResource.DCSCacheDirectory);
            if (loginDirectories == null)
            {
                return;
            }

            if (isUploading)
            {
                return;
            }
            var appConfig = DataRepository.Get<Ixtelin.Evnelia.Model.System.AppConfig>();

            if (appConfig.LatestAvroUploadTimeUtc != null && DateTime.UtcNow > appConfig.LatestAvroUploadTimeUtc)
            {
                var timespan = (DateTime.UtcNow - appConfig.LatestAvroUploadTimeUtc);
                var hours = TimeSpan.FromHours(Properties.Settings.Default.BigDataUploadInterval);
                if (timespan < hours)
                {
                    return;
                }
            }

            // The timestamp is saved before any file is sent, so a pass that fails or is aborted
            // still counts against the interval.
            appConfig.LatestAvroUploadTimeUtc = DateTime.UtcNow;
            DataRepository.Save(appConfig);
            await ConfigService.SaveAppConfigAsync(appConfig);

            isUploading = true;
            // Only the current session folder is skipped. merged_ folders and older login folders
            // are walked the same way, from folder to module subfolder to files.
            loginDirectories = loginDirectories.Where(m => !m.EndsWith($"l_{excludeGuid}")).ToArray();

            foreach (var loginItem in loginDirectories)
            {
                if (Directory.Exists(loginItem))
                {
                    var modulesDirectories = Directory.GetDirectories(loginItem);
                    if (modulesDirectories == null)
                    {
                        Directory.Delete(loginItem, true);
                        continue;
                    }
                    foreach (var modulesItem in modulesDirectories)
                    {
                        if (Directory.Exists(modulesItem))
                        {
                            var avros = Directory.GetFiles(modulesItem);
                            if (avros == null)
                            {
                                Directory.Delete(modulesItem, true);
                                continue;
                            }
                            foreach (var fileItem in avros)
                            {
                                // Stops if Stop has run, or if a new login changed latestGuid. In
                                // that case the new session's folder is not excluded from this
                                // walk.
                                if (!isRunning || excludeGuid != latestGuid)
                                {
                                    isUploading = false;
                                    return;
                                }
                                try
                                {
                                    await dcs.UploadAvroDataAsync(fileItem);
                                    // A file is deleted only after it uploads successfully. Failed
                                    // files stay in place and are retried on a later pass.
                                    File.Delete(fileItem);
                                    UtilityHelper.PrintLog($"UploadAvro Success  {fileItem}  ", null, false);
                                }
                                catch (Exception ex)
                                {
                                    UtilityHelper.PrintLog($"UploadAvro Failed  {ex}  {fileItem}", null, true);
                                }
                            }
                            // The module folder is removed only when it is empty, so any failed
                            // upload keeps it.
                            DeleteDirectoryIf(modulesItem);
                        }
                    }
                    DeleteDirectoryIf(loginItem);
                }
            }

            isUploading = false;
        }

        /// <summary>
        /// For each older login folder, it reads the uid from its files' metadata, moves the module
        /// subfolders into merged_{uid} and removes the emptied folder. A folder with no readable
        /// uid is deleted only if it is already empty.
        /// </summary>
        private static async Task MoveAvros(Guid excludeGuid)
        {
            var uidDirectories = Directory.GetDirectories(ConstantResource.DCSCacheDirectory);
            if (uidDirectories == null)
            {
                return;
            }
            // merged_ folders are excluded here, unlike in UploadOtherFile.
            var loginDirectories = uidDirectories.Where(m => !m.Contains("merged_") && !m.EndsWith($"l_{excludeGuid}")).ToArray();
            foreach (var direcotryItem in loginDirectories)
            {
                var subDirectories = Directory.GetDirectories(direcotryItem);
                if (subDirectories == null || subDirectories.Length == 0)
                {
                    DeleteDirectoryIf(direcotryItem);
                    continue;
                }
                var uid = await GetUidFromDirectory(subDirectories);
                if (string.IsNullOrEmpty(uid))
                {
                    DeleteDirectoryIf(direcotryItem);
                    continue;
                }

                var mergeSaveDirectory = GetMergeSaveDirectory(uid, true);
                CutData(subDirectories, mergeSaveDirectory);
                DeleteDirectoryIf(direcotryItem);
            }
        }

        /// <summary>
        /// Moves each file m_x\name.ext to merged\m_x\name\name.ext, so files with the same name
        /// from different logins gather in one folder. A name clash gets a numeric suffix: if
        /// fps.avro already exists there, the next file becomes fps1.avro, then fps2.avro.
        /// </summary>
        private static void CutData(string[] subDirectories, string mergeSaveDirectory)
        {
            foreach (var subDirectory in subDirectories)
            {
                var subDirectoryInfo = new DirectoryInfo(subDirectory);
                var subMergeDirectory = Path.Combine(mergeSaveDirectory, subDirectoryInfo.Name);

                if (!Directory.Exists(subMergeDirectory))
                {
                    Directory.CreateDirectory(subMergeDirectory);
                }

                var fileInfos = subDirectoryInfo.GetFiles();
                if (fileInfos == null || fileInfos.Length == 0)
                {
                    continue;
                }
                foreach (var fileItem in fileInfos)
                {
                    string newFileName = fileItem.Name;
                    // Example: data.avro gives the folder name data.
                    var formateType = newFileName.Replace(fileItem.Extension, "");

                    var finalParentDirectory = Path.Combine(subMergeDirectory, formateType);
                    if (!Directory.Exists(finalParentDirectory))
                    {
                        Directory.CreateDirectory(finalParentDirectory);
                    }
                    var newFilePath = Path.Combine(finalParentDirectory, newFileName);
                    var isExists = File.Exists(newFilePath);
                    int suffix = 0;
                    while (isExists)
                    {
                        suffix += 1;
                        newFileName = $"{formateType}{suffix}{fileItem.Extension}";
                        newFilePath = Path.Combine(finalParentDirectory, newFileName);
                        isExists = File.Exists(newFilePath);
                    }
                    File.Move(fileItem.FullName, newFilePath);
                }
                // The source module folder is removed only if the moves left it empty.
                DeleteDirectoryIf(subDirectory);
            }
        }

        private static async Task MergeToSignleFile()
        {
            var uidDirectoies = Directory.GetDirectories(ConstantResource.DCSCacheDirectory);
            if (uidDirectoies == null)
            {
                return;
            }
            // A login folder keeps its path after the merged_ filter is applied, so only regrouped
            // data is merged here.
            var mergeDirectories = uidDirectoies.Where(m => m.Contains("merged_")).ToArray();
            if (mergeDirectories == null || mergeDirectories.Length == 0)
            {
                return;
            }

            foreach (var mergeDirectory in mergeDirectories)
            {
                // Folders are merged one after another. An exception ends the loop and reaches
                // Merge, which logs it and skips the remaining folders.
                await MergeToSignleFile(mergeDirectory);
            }
        }

        /// <summary>
        /// Expects the layout merged_{uid}\{module}\{name}\files. All files in a name folder are
        /// deserialized and written as one file {module}\{first file's name}. If that file exists
        /// from an earlier pass, its records come first and the new ones are appended after them.
        /// </summary>
        private static async Task MergeToSignleFile(string mergeSaveDirectory)
        {
            var directoryInfo = new DirectoryInfo(mergeSaveDirectory);
            var directoryInfos = directoryInfo.GetDirectories();
            if (directoryInfos == null || directoryInfos.Length == 0)
            {
                DeleteDirectoryIf(mergeSaveDirectory);
                return;
            }

            foreach (var categoryDirectoryItem in directoryInfos)
            {
                var classDirectoryInfos = categoryDirectoryItem.GetDirectories();
                if (classDirectoryInfos == null || classDirectoryInfos.Length == 0)
                {
                    DeleteDirectoryIf(categoryDirectoryItem.FullName);
                    continue;
                }
                foreach (var classDirectoryItem in classDirectoryInfos)
                {
                    var filePathes = classDirectoryItem.GetFiles();
                    if (filePathes == null || filePathes.Length == 0)
                    {
                        DeleteDirectoryIf(classDirectoryItem.FullName);
                        continue;
                    }
                    List<Avro.Generic.GenericRecord> newData = new List<Avro.Generic.GenericRecord>();
                    // The metadata written to the combined file comes from the last file in
                    // GetFiles order.
                    var oldInfo = filePathes[filePathes.Length - 1];
                    var meta = await dcs.GetMetas(oldInfo.FullName);
                    var mergedFiles = new List<FileInfo>();
                    foreach (var fileItem in filePathes)
                    {
                        var avroData = await dcs.DeserializeAvroDataFromFile(fileItem.FullName);
                        // Files that deserialize to null are not deleted, so they and their name
                        // folder stay for the next pass.
                        if (avroData != null)
                        {
                            newData.AddRange(avroData);
                            mergedFiles.Add(fileItem);
                        }
                    }
                    // The parent of the name folder is the module folder, so the output, for
                    // example merged_u\m_3\fps.avro, sits beside the name folders.
                    var savePath = Path.Combine(filePathes[0].Directory.Parent.FullName, filePathes[0].Name);
                    if (File.Exists(savePath))
                    {
                        var serializedData = await dcs.DeserializeAvroDataFromFile(savePath);
                        var data = serializedData.ToList();
                        data.AddRange(newData);
                        newData = data;
                    }
                    // Source files are deleted only after the combined file has been written. If
                    // serialization throws, the sources remain for a retry.
                    await dcs.SerializeAvroDataToFileAync(newData, meta, savePath);
                    foreach (var mergedFile in mergedFiles)
                    {
                        mergedFile.Delete();
                    }
                    DeleteDirectoryIf(classDirectoryItem.FullName);
                }
            }

        }

        #region utility

        /// <summary>
        /// Returns the uid from the first file whose metadata holds a non-empty uid entry, or null
        /// if no file has one. Along the way it deletes empty subfolders and any file whose
        /// metadata cannot be read, so the caller's folder may shrink.
        /// </summary>
        private static async Task<string> GetUidFromDirectory(string[] subDirectories)
        {
            string uid = null;
            foreach (var item in subDirectories)
            {
                var avros = Directory.GetFiles(item);
                if (avros == null || avros.Length <= 0)
                {
                    DeleteDirectoryIf(item);
                    continue;
                }
                foreach (var avroItem in avros)
                {
                    Dictionary<string, string> meta = null;
                    try
                    {
                        meta = await dcs.GetMetas(avroItem);
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog($"GetMetas Failed  {ex.Message}  {avroItem}", null, true);
                        if (File.Exists(avroItem))
                        {
                            File.Delete(avroItem);
                        }
                    }
                    if (meta != null && meta.ContainsKey("ixtelin.uid"))
                    {
                        uid = meta["ixtelin.uid"];
                    }
                    if (!string.IsNullOrEmpty(uid))
                    {
                        return uid;
                    }
                }

            }
            return null;
        }

        private static List<string> GetModuleSaveDirectories(string[] saveDirectories, string moudleId)
        {
            List<string> result = new List<string>();
            foreach (var item in saveDirectories)
            {
                var moduleDirectory = Path.Combine(item, "m_" + moudleId);
                if (Directory.Exists(moduleDirectory))
                {
                    result.Add(moduleDirectory);
                }
            }
            return result;
        }

        /// <summary>
        /// Removes a folder only when it exists and has no files and no subfolders. It is not
        /// recursive, so a tree that is only partly emptied survives. Any IO error is swallowed.
        /// </summary>
        static void DeleteDirectoryIf(string directoryPath)
        {
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    return;
                }
                var subDirectory = Directory.GetDirectories(directoryPath);
                var fileInfos = Directory.GetFiles(directoryPath);

                if (fileInfos == null || fileInfos.Length == 0)
                {
                    if (subDirectory == null || subDirectory.Length == 0)
                    {
                        Directory.Delete(directoryPath);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
