/*
 * Reads, writes and cloud-syncs general settings through the shared MainStorage singleton and a
 * DataSyncer. Both reads and writes go through one storage specification, and CloudSync syncs that
 * specification's folder. Sync conflicts are answered without action.
 */
using Ixtelin.Emily.Common;
using Ixtelin.Storage;
using Ixtelin.WPF.Library;
using Ixtelin.Emily.Spec;

namespace Ixtelin.Evnelia.Services.System
{
    /// <summary>
    /// IxtelinDataAsync Class.
    /// Reads and writes the general settings and syncs them with the cloud.
    /// </summary>
    public class IxtelinDataAsync : Ixtelin.WPF.Library.Singleton<IxtelinDataAsync>
    {
        DataSyncer _dataSyncer;

        /// <summary>
        /// ReadSetting, SaveSetting and CloudSync share this specification, so settings are written
        /// to and synced from the same folder.
        /// </summary>
        readonly StorageSpecification SettingSpec = new StorageSpecification
        {
            UserPreference = Storage_UserPreference.None,
            LoadPreference = Storage_LoadPreference.TryLocalFirst,
            SavePreference = Storage_SavePreference.TryLocalFirst_AnyFailed_ToEnc,
            Project = Storage_Project.GB4,
            ProjectFolder = @"UserData\GeneralSettings",
        };

        /// <summary>
        /// Constructor
        /// </summary>
        private IxtelinDataAsync()
        {
            _dataSyncer = new DataSyncer();
            // Subscribing in the constructor, before any CloudSync call, lets conflicts raised
            // during sync reach the handler below.
            _dataSyncer.DataSyncConflict += syncer_DataSyncConflict;
        }

        public DataSyncStatus CloudSync()
        {
            return _dataSyncer.CloudSync(SettingSpec.ProjectFolder);
        }

        public void SaveSetting(string fileName, string snycData)
        {
            Ixtelin.Emily.Common.Singleton<MainStorage>.Instance.WriteSetting(SettingSpec, fileName, snycData);
        }

        public string ReadSetting(string settingName)
        {
            string settingContent;
            Ixtelin.Emily.Common.Singleton<MainStorage>.Instance.ReadSetting(SettingSpec, settingName, out settingContent);
            // Whatever MainStorage assigns to the out parameter is returned unchanged.
            return settingContent;
        }

        private DataSyncAction syncer_DataSyncConflict(DataSyncer syncRequest)
        {
            // Every conflict gets DataSyncAction.None, whatever the request holds.
            return DataSyncAction.None;
        }


    }
}
