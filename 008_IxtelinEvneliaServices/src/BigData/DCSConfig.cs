/*
 * Keeps one process-wide DCSConfig of boolean initialization flags, cached in a static field and
 * stored as XML at ConstantResource.DCSConfigFilePath. GetConfigAsync returns the cached instance
 * or falls through to ReloadConfigAsync. ReloadConfigAsync reads the file through LoadConfigAsync.
 * If the file is missing or cannot be read, it caches a fresh all-false instance, and it deletes a
 * file that could not be read. UpdateConfigAsync writes a given instance back to disk. File reads
 * and writes take the same static lock, so a save and a load never touch the file at once.
 */
namespace Ixtelin.Evnelia.Services.BigData
{
    using global::System;
    using global::System.Threading.Tasks;
    using global::System.IO;
    using global::System.Xml.Serialization;

    using Ixtelin.Evnelia.Services.System;

    public class DCSConfig
    {
        #region Instance private fields and properties

        /// <summary>
        /// XmlSerializer round-trips these public read/write flags; a newly constructed config,
        /// used when no file exists or loading fails, has every flag false.
        /// </summary>
        public bool IsBasicDataInitialized { get; set; }

        public bool IsGameInitialized { get; set; }

        public bool IsGameSaveInitialized { get; set; }

        public bool IsScreenshotSettingInitialized { get; set; }

        public bool IsVideoSettingInitialized { get; set; }

        public bool IsProfileInitialized { get; set; }

        public bool IsBoostSettingInitialized { get; set; }

        public bool IsFPSInitialized { get; set; }

        public bool IsDealsInitialized { get; set; }

        #endregion

        #region Static fields and properties

        /// <summary>
        /// Shared by LoadConfigAsync and UpdateConfigAsync so deserializing and overwriting the
        /// file exclude each other; File.Exists and File.Delete in ReloadConfigAsync run outside
        /// it.
        /// </summary>
        private static readonly object _dcsConfigFileLock = new object();

        /// <summary>
        /// GetConfigAsync
        /// </summary>
        /// <returns>Config</returns>
        public static Task<DCSConfig> GetConfigAsync()
        {
            // Every path of ReloadConfigAsync leaves _config non-null, so after the first load
            // later calls complete synchronously with the same cached instance.
            if (DCSConfig._config != null)
            {
                return Task.FromResult(DCSConfig._config);
            }

            return ReloadConfigAsync();
        }

        /// <summary>
        /// ReloadConfigAsync
        /// </summary>
        /// <returns>Config</returns>
        public static async Task<DCSConfig> ReloadConfigAsync()
        {
            string configPath = ConstantResource.DCSConfigFilePath;

            var isExist = await Task.Run(() => File.Exists(configPath));

            // file not exist
            if (!isExist)
            {
                // A missing file yields defaults that are cached but not written; the file appears
                // only after UpdateConfigAsync.
                DCSConfig._config = new DCSConfig();

                return DCSConfig._config;
            }

            // load config
            var isSuccess = await LoadConfigAsync(configPath);

            // load failed
            if (isSuccess == false)
            {
                // delete file
                await Task.Run(() => { File.Delete(configPath); });

                // new config
                DCSConfig._config = new DCSConfig();
            }

            // Holds the deserialized instance on success, or a fresh default after a failed load
            // whose file was deleted.
            return DCSConfig._config;
        }

        /// <summary>
        /// UpdateConfigAsync
        /// </summary>
        /// <param name="config">config</param>
        /// <returns>Task</returns>
        public static async Task UpdateConfigAsync(DCSConfig config)
        {
            // A null config leaves the file untouched.
            if (config == null)
            {
                return;
            }

            string configPath = ConstantResource.DCSConfigFilePath;

            try
            {
                await Task.Run(
                  () =>
                  {
                      lock (_dcsConfigFileLock)
                      {
                          XmlSerializer serializer = new XmlSerializer(typeof(DCSConfig));

                          // FileMode.Create truncates an existing file, so previous contents are
                          // fully replaced; the cached _config is not reassigned here.
                          using (FileStream fileStream = new FileStream(configPath, FileMode.Create, FileAccess.Write))
                          {
                              serializer.Serialize(fileStream, config);
                          }
                      }
                  });
            }
            catch (Exception ex)
            {
                // Failures are only logged; the returned task still completes successfully.
                UtilityHelper.PrintLog("DCSConfig.UpdateConfig serialize config error:" + ex);
            }         
        }

        /// <summary>
        /// LoadConfigAsync
        /// </summary>
        /// <param name="configPath">configPath</param>
        /// <returns>result</returns>
        private static async Task<bool> LoadConfigAsync(string configPath)
        {
            try
            {
                await Task.Run(
                  () =>
                  {
                      lock (_dcsConfigFileLock)
                      {
                          XmlSerializer serializer = new XmlSerializer(typeof(DCSConfig));

                          using (StreamReader reader = new StreamReader(configPath))
                          {
                              // A null result is reported as failure below; a throwing Deserialize
                              // leaves _config unchanged and is caught.
                              _config = serializer.Deserialize(reader) as DCSConfig;
                          }
                      }
                  });

                return _config != null;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("DCSConfig.LoadConfigAsync deserialize config error:" + ex);

                return false;
            }
        }

        private static DCSConfig _config;

        #endregion
    }
}
