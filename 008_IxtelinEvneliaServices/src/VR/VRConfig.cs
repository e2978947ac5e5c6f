/*
 * Keeps VR settings in one statically cached instance that is read from and written to an XML file
 * at ConstantResource.VRConfigFilePath. GetConfigAsync returns the cache, loading it on first use
 * through ReloadConfigAsync. ReloadConfigAsync falls back to a default instance when the file is
 * missing, and deletes the file first when it cannot be read. UpdateConfigAsync serializes
 * whichever instance it is given to the file. File reads and writes run on the thread pool and are
 * serialized by one shared lock.
 */
using Ixtelin.Evnelia.Services.System;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Services.VR
{
    /// <summary>
    /// VR CONFIG
    /// </summary>
    public class VRConfig
    {
        #region singleton

        /// <summary>
        /// Shared cached instance; null until the first load and replaced by every
        /// ReloadConfigAsync call.
        /// </summary>
        private static VRConfig _config;

        /// <summary>
        /// Taken around the file read and the file write so a save and a load never touch the file
        /// at the same time.
        /// </summary>
        private static readonly object _configFileLock = new object();

        #endregion

        #region properties


        private bool _isOmitNoDevicesTip;
        /// <summary>
        /// ignore notify when no devices
        /// </summary>
        public bool IsOmitNoDevicesTip
        {
            get { return _isOmitNoDevicesTip; }
            set { _isOmitNoDevicesTip = value; }
        }


        /// <summary>
        /// Public read-write properties are what XmlSerializer saves, so a file lacking this
        /// element loads with AllDevices.
        /// </summary>
        private DeviceFilters _deviceFilter = DeviceFilters.AllDevices;

        public DeviceFilters DeviceFilter
        {
            get { return _deviceFilter; }
            set { _deviceFilter = value; }
        }

        #endregion

        #region config method

        /// <summary>
        /// A non-null cache is returned without touching the file; only the first call, or any call
        /// while the cache is still null, reads from disk.
        /// </summary>
        public static Task<VRConfig> GetConfigAsync()
        {
            if (_config != null)
            {
                return Task.FromResult(_config);
            }

            return ReloadConfigAsync();
        }

        /// <summary>
        /// 重新从文件中加载
        /// </summary>
        public static async Task<VRConfig> ReloadConfigAsync()
        {
            // The existence check runs on the thread pool so the caller's thread does not block on
            // disk access.
            string configPath = ConstantResource.VRConfigFilePath;
            bool isExist = await Task.Run(() => global::System.IO.File.Exists(configPath));
            if (isExist == false)
            {
                // No file: defaults are cached but nothing is written until UpdateConfigAsync is
                // called.
                _config = new VRConfig();
                return _config;
            }

            // On success LoadConfigAsync has already stored the loaded instance in _config.
            bool isSuccess = await LoadConfigAsync(configPath);
            if (isSuccess == false)
            {
                //load failed
                await Task.Run(() =>
                {
                    // An unreadable file is removed so the next save starts fresh and later
                    // reloads do not keep failing on it.
                    global::System.IO.File.Delete(configPath);
                });

                _config = new VRConfig();
            }
            
            return _config;
        }
        
        /// <summary>
        /// update config to file immediately
        /// </summary>
        /// <param name="config"></param>
        public static async Task UpdateConfigAsync(VRConfig config)
        {
            // A null argument is ignored and nothing is written.
            if (config == null)
            {
                return;
            }

            // Errors are logged and not rethrown, so callers cannot tell whether the save worked;
            // the cached instance is not changed by this method.
            string configPath = ConstantResource.VRConfigFilePath;
            try
            {
                await Task.Run(() =>
                {
                    lock (_configFileLock)
                    {
                        global::System.Xml.Serialization.XmlSerializer serializer = new global::System.Xml.Serialization.XmlSerializer(typeof(VRConfig));

                        // FileMode.Create truncates an existing file, so the old content is fully
                        // replaced.
                        using (global::System.IO.FileStream fs = new global::System.IO.FileStream(configPath, global::System.IO.FileMode.Create, global::System.IO.FileAccess.Write))
                        {
                            serializer.Serialize(fs, config);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("VRConfig.UpdateConfig serialize config error:{0}", ex), null, true);
            }
        }

        /// <summary>
        /// Deserializes into _config directly and returns true only for a non-null result; any
        /// exception, such as malformed XML, is logged and gives false.
        /// </summary>
        private static async Task<bool> LoadConfigAsync(string configPath)
        {
            try
            {
                await Task.Run(() =>
                {
                    lock (_configFileLock)
                    {
                        global::System.Xml.Serialization.XmlSerializer serializer = new global::System.Xml.Serialization.XmlSerializer(typeof(VRConfig));

                        // DTDs are refused and no external resources are resolved while the XML is
                        // parsed.
                        using (StreamReader sr = new StreamReader(configPath))
                        using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                        {
                            _config = serializer.Deserialize(reader) as VRConfig;
                        }
                    }

                });

                return _config != null;
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("VRConfig.LoadConfigAsync deserialize config error:{0}", e), null, true);
                return false;
            }

        }
        #endregion
    }
}
