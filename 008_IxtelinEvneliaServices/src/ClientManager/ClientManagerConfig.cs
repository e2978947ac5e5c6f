/*
 * Keeps one process-wide client manager settings object, read from and written to an XML file at
 * ConstantResource.ClientManagerConfigPath with XmlSerializer. GetConfigAsync returns the cached
 * instance once one exists. Otherwise it falls through to ReloadConfigAsync, which reads the file
 * through LoadConfigAsync. UpdateConfigAsync writes a given instance back to disk but does not
 * replace the cached instance. Reads and writes of the file share one lock so they cannot overlap.
 */
using Ixtelin.Evnelia.Model.ClientManager;
using Ixtelin.Evnelia.Services.System;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Services.ClientManager
{

    public class ClientManagerConfig
    {
        public string CustomUIVersion { get; set; }

        public List<Client> LocalClients { get; set; }

        private static ClientManagerConfig _config;


        /// <summary>
        /// Serializes file access between LoadConfigAsync and UpdateConfigAsync; being static, it
        /// covers every caller in the process.
        /// </summary>
        private static readonly object _configFileLock = new object();

        public static Task<ClientManagerConfig> GetConfigAsync()
        {
            // After the first load, the file is not read again unless ReloadConfigAsync is called
            // directly.
            if (_config != null)
            {
                return Task.FromResult(_config);
            }

            return ReloadConfigAsync();
        }

        public static async Task<ClientManagerConfig> ReloadConfigAsync()
        {
            string configPath = ConstantResource.ClientManagerConfigPath;

            bool isExisting = await Task.Run(() =>
            {
                return File.Exists(configPath);
            });

            // A missing file is not an error: a new config with unset properties is cached and
            // returned.
            if (!isExisting)
            {
                _config = new ClientManagerConfig();
                return _config;
            }

            bool isSucceeded = await LoadConfigAsync(configPath);
            // A file that cannot be parsed is deleted, so the next reload starts from an empty
            // config instead of failing again.
            if (!isSucceeded)
            {
                await Task.Run(() =>
                {
                    File.Delete(configPath);
                });

                _config = new ClientManagerConfig();
            }

            return _config;
        }

        public static async Task UpdateConfigAsync(ClientManagerConfig config)
        {
            if (config == null)
            {
                return;
            }

            string configPath = ConstantResource.ClientManagerConfigPath;

            try
            {
                await Task.Run(() =>
                {
                    lock (_configFileLock)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ClientManagerConfig));
                        // FileMode.Create truncates an existing file, so the whole file is
                        // replaced by this config.
                        using (FileStream fileStream = new FileStream(configPath, FileMode.Create, FileAccess.Write))
                        {
                            serializer.Serialize(fileStream, config);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Write failures are only logged, and the caller gets no sign that the save
                // failed.
                UtilityHelper.PrintLog(string.Format(@"ClientManagerConfig.UpdateConfig serialize config error: {0}", ex));
            }
        }

        private static async Task<bool> LoadConfigAsync(string configPath)
        {
            try
            {
                await Task.Run(() =>
                {
                    lock (_configFileLock)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ClientManagerConfig));
                        using (StreamReader sr = new StreamReader(configPath))
                        {
                            // The as-cast leaves _config null when the root is not a
                            // ClientManagerConfig, which the return below reports as failure.
                            _config = serializer.Deserialize(sr) as ClientManagerConfig;
                        }
                    }
                });

                return _config != null;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format(@"ClientManagerConfig.LoadConfigAsync deserialize config error: {0}", ex));
                return false;
            }
        }
    }
}
