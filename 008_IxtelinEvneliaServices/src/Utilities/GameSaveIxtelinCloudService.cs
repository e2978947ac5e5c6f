/*
 * Keeps an in-memory list of per-game save sync settings, guarded by a lock on the list itself,
 * and mirrors the whole list as XML to a cloud setting for the current account.
 * InitIxtelinCloudConfigAsync merges the stored list into memory. The set, remove and bulk-set
 * methods each edit the list, serialize a snapshot and then write it back. A second setting holds
 * the chosen third-party cloud kind, and MigrateDropboxTokenAsync moves an access token from an
 * older local file into the game-save token file. Both keys are built from
 * ConstantResource.CurrentUserAccount, so every call acts on whichever account is current when it
 * runs.
 */
using Newtonsoft.Json;
using Ixtelin.Evnelia.Services.IxtelinCloudservices;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace Ixtelin.Evnelia.Services.Utilities
{
    /// <summary>
    /// Shape of the older Dropbox token file read by MigrateDropboxTokenAsync; only strAccessToken
    /// is used there.
    /// </summary>
    public struct PropertyData
    {
        public DateTime StartTime;
        public string strAccount;
        public string strAccessToken;
        public string strUserID;

        public PropertyData(DateTime dt, string strAcc, string strToken, string strUser)
        {
            StartTime = dt;
            strAccount = strAcc;
            strAccessToken = strToken;
            strUserID = strUser;
        }
    }

    public static class GameSaveIxtelinCloudService
    {
        /// <summary>
        /// Shared by every method here and locked around each read or edit. Entries are matched by
        /// GameName, and the replace-or-add loops keep at most one entry per name.
        /// </summary>
        public static GameSaveSyncConfigCollection _configCollection = new GameSaveSyncConfigCollection();

        /// <summary>
        /// For account "abc" this gives "abc_GameSaves"; the cloud-kind key below gives
        /// "abc_CloudKind".
        /// </summary>
        public static string GetIxtelinCloudKey()
        {
            return ConstantResource.CurrentUserAccount + "_GameSaves";
        }

        public static string GetCloudKindKey()
        {
            return ConstantResource.CurrentUserAccount + "_CloudKind";
        }

        /// <summary>
        /// Returns true when stored XML was merged, or when the read gives null because nothing is
        /// stored. Returns false for an empty string, XML that deserializes to null, or any
        /// exception.
        /// </summary>
        public static async Task<bool> InitIxtelinCloudConfigAsync()
        {
            try
            {
                string strConfig = await IxtelinCloudService.Default.ReadSettingAsync(GetIxtelinCloudKey());
                if (!string.IsNullOrEmpty(strConfig))
                {
                    var savedConfigCollection = XmlHelper.Deserialize<GameSaveSyncConfigCollection>(strConfig);
                    if (null == savedConfigCollection)
                        return false;

                    // Merges rather than replaces: in-memory entries absent from the stored list
                    // stay, and a stored entry overwrites an in-memory one with the same GameName.
                    // Two stored entries with the same name collapse to the later one.
                    lock (_configCollection)
                    {
                        savedConfigCollection.ForEach(config =>
                        {
                            // Null entries in the stored list are skipped.
                            if (null != config)
                            {
                                //convert the old game path.
                                if (config.SavePaths != null)
                                {
                                    // Stored paths are passed through the converter before
                                    // merging, so memory holds the converted form.
                                    config.SavePaths = GameSaveSyncService.ConvertGameSavesPath(config.SavePaths);
                                }

                                bool iFind = false;
                                for (int i = 0; i < _configCollection.Count; i++)
                                {
                                    if (_configCollection[i].GameName == config.GameName)
                                    {
                                        _configCollection[i] = config;
                                        iFind = true;
                                        break;
                                    }
                                }

                                if (!iFind)
                                    _configCollection.Add(config);
                            }
                        });
                    }

                    return true;
                }
                else if (strConfig == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Writes the emptied list rather than removing the setting, so a later Init reads valid
        /// XML and merges nothing. There is no catch, so a failed write reaches the caller.
        /// </summary>
        public static async Task ClearIxtelinCloudConfigAsync()
        {
            string strConfigs;
            lock (_configCollection)
            {
                _configCollection.Clear();
                // Serialized inside the lock so the snapshot matches the cleared state even if
                // another call edits the list before the write.
                strConfigs = XmlHelper.Serialize(_configCollection);
            }
            await IxtelinCloudService.Default.WriteSettingAsync(GetIxtelinCloudKey(), strConfigs);
        }

        /// <summary>
        /// Returns the live entry, not a copy; edits to it change memory but are stored only on the
        /// next write of the list.
        /// </summary>
        public static GameSaveSyncConfig GetIxtelinCloudConfig(string gameCoverName)
        {
            if (null != _configCollection)
            {
                lock (_configCollection)
                {
                    foreach (var item in _configCollection)
                    {
                        if (item.GameName == gameCoverName)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the entry with the same GameName, or appends it. The in-memory change stays
        /// even when the write then throws and false is returned.
        /// </summary>
        public static async Task<bool> SetIxtelinCloudConfigAsync(GameSaveSyncConfig config)
        {
            try
            {
                string strConfigs;
                lock (_configCollection)
                {
                    bool iFind = false;
                    for (int i = 0; i < _configCollection.Count; i++)
                    {
                        if (_configCollection[i].GameName == config.GameName)
                        {
                            _configCollection[i] = config;
                            iFind = true;

                            break;
                        }
                    }

                    if (!iFind)
                        _configCollection.Add(config);

                    // The snapshot is taken under the lock, and the write happens after it because
                    // C# does not allow await inside a lock block.
                    strConfigs = XmlHelper.Serialize(_configCollection);
                }
                await IxtelinCloudService.Default.WriteSettingAsync(GetIxtelinCloudKey(), strConfigs);

                return true;
            }
            catch
            {
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] Save Ixtelin Cloud Exception ", null, true);
                return false;
            }
        }

        /// <summary>
        /// Removes only the first entry with a matching name. Returns true even when no entry
        /// matched; in that case nothing is written.
        /// </summary>
        public static async Task<bool> RemoveIxtelinCloudConfigAsync(string gameCoverName)
        {
            try
            {
                bool find = false;
                string strConfigs = null;
                lock (_configCollection)
                {
                    for (int i = 0; i < _configCollection.Count; i++)
                    {
                        if (_configCollection[i].GameName == gameCoverName)
                        {
                            _configCollection.RemoveAt(i);
                            find = true;
                            break;
                        }
                    }

                    if (find)
                        strConfigs = XmlHelper.Serialize(_configCollection);
                }

                if (find)
                {
                    await IxtelinCloudService.Default.WriteSettingAsync(GetIxtelinCloudKey(), strConfigs);
                }
                return true;
            }
            catch
            {
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] remove Ixtelin Cloud Exception ", null, true);
                return false;
            }
        }

        /// <summary>
        /// Applies the whole batch under one lock and saves with a single write. If two games share
        /// a ConverterName, the later one wins.
        /// </summary>
        public static async Task<bool> SetIxtelinCloudAllGamesSyncState(IEnumerable<GameSave> games)
        {
            try
            {
                string strConfigs;
                lock (_configCollection)
                {
                    foreach (GameSave item in games)
                    {
                        // Copies GameSavesPath into a new list so later changes to the source do
                        // not reach the stored config; null stays null.
                        GameSaveSyncConfig config = new GameSaveSyncConfig(item.ConverterName, item.IsSelected, true, item.GameSavesPath == null ? null : item.GameSavesPath.ToList());

                        bool iFind = false;
                        for (int i = 0; i < _configCollection.Count; i++)
                        {
                            if (_configCollection[i].GameName == config.GameName)
                            {
                                _configCollection[i] = config;
                                iFind = true;
                                break;
                            }
                        }

                        if (!iFind)
                            _configCollection.Add(config);
                    }

                    strConfigs = XmlHelper.Serialize(_configCollection);
                }
                await IxtelinCloudService.Default.WriteSettingAsync(GetIxtelinCloudKey(), strConfigs);

                return true;
            }
            catch
            {
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] Save Ixtelin Cloud Exception ", null, true);
                return false;
            }
        }

        /// <summary>
        /// A missing or empty setting, or any read or parse failure, yields NotInit.
        /// </summary>
        public static async Task<GameSaveCloudKind> GetThirdPartCloudKind()
        {
            try
            {
                string strSetting = await IxtelinCloudService.Default.ReadSettingAsync(GetCloudKindKey());
                if (!string.IsNullOrEmpty(strSetting))
                {
                    var kind = XmlHelper.Deserialize<GameSaveCloudKind>(strSetting);
                    return kind;
                }
                else
                {
                    return GameSaveCloudKind.NotInit;
                }
            }
            catch
            {
                return GameSaveCloudKind.NotInit;
            }
        }

        /// <summary>
        /// Has no catch, so serialization or write failures reach the caller.
        /// </summary>
        public static async Task SetThirdPartCloudKind(GameSaveCloudKind kind)
        {
            string strConfigs = XmlHelper.Serialize(kind);
            await IxtelinCloudService.Default.WriteSettingAsync(GetCloudKindKey(), strConfigs);
        }

        /// <summary>
        /// Migrate the Dropbox Token to the new saved cloud API to avoid the token loss.
        /// </summary>
        public static async Task MigrateDropboxTokenAsync()
        {
            // Runs only when the older file exists. Any exception is swallowed, so a failure
            // before the delete leaves the old file in place for a later attempt.
            try
            {
                if (File.Exists(ConstantResource.DropboxTokenDirectory))
                {
                    var propertyData = XmlHelper.DeserializeFromFile<PropertyData>(ConstantResource.DropboxTokenDirectory);

                    // An older file with no token is still deleted below without writing anything.
                    if (!string.IsNullOrEmpty(propertyData.strAccessToken))
                    {
                        GameSaveToken token = null;
                        // An unreadable or missing token file is treated the same as no token, and
                        // a new one is built instead.
                        try
                        {
                            token = XmlHelper.DeserializeFromFile<GameSaveToken>(ConstantResource.GameSaveTokenDirectory);
                        }
                        catch { }

                        if (token != null)
                        {
                            // Keeps the other data in the existing token file and sets only the
                            // Dropbox token.
                            token.Set(GameSaveCloudKind.Dropbox, propertyData.strAccessToken, null);
                        }
                        else
                        {
                            // A fresh token is tagged with the Dropbox kind and the current
                            // account before the access token is set.
                            token = new GameSaveToken();
                            token.Kind = GameSaveCloudKind.Dropbox;
                            token.KelAccount = ConstantResource.CurrentUserAccount;
                            token.Set(GameSaveCloudKind.Dropbox, propertyData.strAccessToken, null);
                        }

                        // The new file is written before the older file is deleted, so a failed
                        // write keeps the older file.
                        await XmlHelper.SerializeAsync(ConstantResource.GameSaveTokenDirectory, token);
                    }
                    File.Delete(ConstantResource.DropboxTokenDirectory);
                }
            }
            catch { }
        }
    }
}
