/*
 * Keeps per-game cover background colours as hex strings in a shared static instance that is
 * loaded from and saved to an XML file. GetConfigAsync returns the cached instance or falls back
 * to ReloadConfigAsync. ReloadConfigAsync creates an empty config when the file is absent, and
 * deletes the file and starts empty when it cannot be deserialised. Get, Set and Clear touch only
 * the in-memory list, so changes reach disk only when UpdateConfigAsync serialises an instance.
 */
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Services.System;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Services.Games
{
    public class GameCoverBackgroundConfig
    {
        /// <summary>
        /// Serialises file access between LoadConfigAsync and UpdateConfigAsync so a save cannot
        /// overlap a load.
        /// </summary>
        private static readonly object _configFileLock = new object();
        private static GameCoverBackgroundConfig _config;

        private List<GameCoverBackgroundItem> _gameCoverBackgroundItems = new List<GameCoverBackgroundItem>();

        public List<GameCoverBackgroundItem> GameCoverBackgroundItems
        {
            get
            {
                // The setter accepts null, so the getter lazily recreates an empty list and
                // callers never see null.
                if (this._gameCoverBackgroundItems == null)
                {
                    this._gameCoverBackgroundItems = new List<GameCoverBackgroundItem>();
                }
                return this._gameCoverBackgroundItems;
            }
            set
            {
                this._gameCoverBackgroundItems = value;
            }
        }

        public Brush GetGameBackground(string gameName)
        {
            // Lookup is by exact, case-sensitive name, and the first match wins if duplicates
            // exist.
            var item = GameCoverBackgroundItems.FirstOrDefault(p => p.GameName == gameName);
            if (item == null)
            {
                return null;
            }

            Color color = Colors.Black;
            try
            {
                // A malformed HexColor is logged and yields null, the same as an unknown game,
                // instead of a black brush.
                color = UtilityHelper.HexToColor(item.HexColor);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("GetGameBackground failed: {0}", ex), null, true);
                return null;
            }
            var brush = new SolidColorBrush(color);
            // Freezing makes the brush immutable so it can be shared across threads.
            brush.Freeze();
            return brush;
        }

        public void SetGameBackground(string gameName, Color color)
        {
            // WPF Color.ToString gives #AARRGGBB, so opaque red is stored as "FFFF0000".
            var hexColor = color.ToString().Replace("#", string.Empty);
            var item = GameCoverBackgroundItems.FirstOrDefault(p => p.GameName == gameName);
            if (item != null)
            {
                item.HexColor = hexColor;
            }
            else
            {
                GameCoverBackgroundItems.Add(new GameCoverBackgroundItem()
                    {
                        GameName = gameName,
                        HexColor = hexColor
                    });
            }
        }

        public void ClearGameBackground(string gameName)
        {
            var item = GameCoverBackgroundItems.FirstOrDefault(p => p.GameName == gameName);
            if (item != null)
            {
                GameCoverBackgroundItems.Remove(item);
            }
        }

        public static Task<GameCoverBackgroundConfig> GetConfigAsync()
        {
            // Once any load has set _config, later calls reuse it without touching disk, and every
            // caller shares the same instance and its edits.
            if (_config != null)
            {
                return Task.FromResult(_config);
            }
            else
            {
                return ReloadConfigAsync();
            }
        }

        public static async Task<GameCoverBackgroundConfig> ReloadConfigAsync()
        {
            string configPath = ConstantResource.GameCoverBackgroundConfigPath;
            // The existence check runs on a thread-pool task so it does not block the caller's
            // thread.
            bool isFileExists = await Task.Run(() => File.Exists(configPath)).ConfigureAwait(false);
            if (!isFileExists)
            {
                _config = new GameCoverBackgroundConfig();
                return _config;
            }

            // LoadConfigAsync assigns _config itself on success; this method replaces it only on
            // failure.
            var isLoadSucceed = await LoadConfigAsync(configPath).ConfigureAwait(false);
            if (!isLoadSucceed)
            {
                // Delete file
                await Task.Run(() =>
                    {
                        // Removing the unreadable file means later reloads take the missing-file
                        // path instead of failing to parse again.
                        File.Delete(configPath);
                    }).ConfigureAwait(false);

                _config = new GameCoverBackgroundConfig();
            }

            return _config;
        }

        public static async Task UpdateConfigAsync(GameCoverBackgroundConfig config)
        {
            // A null config is ignored and the file is left unchanged.
            if (config == null)
            {
                return;
            }

            var configPath = ConstantResource.GameCoverBackgroundConfigPath;

            try
            {
                await Task.Run(() =>
                {
                    lock (_configFileLock)
                    {
                        XmlSerializer configSerializer = new XmlSerializer(typeof(GameCoverBackgroundConfig));
                        // FileMode.Create truncates any existing file, so the new XML fully
                        // replaces the old contents.
                        using (global::System.IO.FileStream fs = new global::System.IO.FileStream(configPath, global::System.IO.FileMode.Create, global::System.IO.FileAccess.Write))
                        {
                            configSerializer.Serialize(fs, config);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Write errors are only logged, and the returned task still completes normally.
                UtilityHelper.PrintLog(
                    string.Format("GameCoverBackgroundConfig.UpdateConfig serialize config error: {0}"
                    , ex), null, true);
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
                        XmlSerializer configSerializer = new XmlSerializer(typeof(GameCoverBackgroundConfig));
                        using (StreamReader sr = new StreamReader(configPath))
                        {
                            // A null result from the as-cast counts as failure through the check
                            // below.
                            _config = configSerializer.Deserialize(sr) as GameCoverBackgroundConfig;
                        }
                    }
                }).ConfigureAwait(false);

                return _config != null;
            }
            catch (Exception ex)
            {
                // Any read or parse exception is logged and reported as false, which makes
                // ReloadConfigAsync delete the file.
                UtilityHelper.PrintLog(
                    string.Format("GameCoverBackgroundConfig.LoadConfigAsync deserialize config error: {0}"
                    , ex), null, true);
                return false;
            }
        }
    }
}
