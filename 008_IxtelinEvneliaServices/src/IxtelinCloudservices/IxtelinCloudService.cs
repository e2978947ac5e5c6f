using Ixtelin.Emily.Spec;
using Ixtelin.Storage;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.IxtelinCloudservices
{
    /// <summary>
    /// Per-account settings kept in the vendor's cloud: each setting is a file of the signed-in user's
    /// IxtelinCloud storage folder, synced with the cloud copy on every read and write.
    /// A read takes the cloud's copy where both changed; a write keeps the local one.
    /// </summary>
    public class IxtelinCloudService
    {
        public static IxtelinCloudService Default { get; } = new IxtelinCloudService();

        private readonly object _sync = new object();

        private readonly StorageSpecification _settingSpec = new StorageSpecification
        {
            UserPreference = Storage_UserPreference.None,
            LoadPreference = Storage_LoadPreference.TryLocalFirst,
            SavePreference = Storage_SavePreference.TryLocalFirst_AnyFailed_ToEnc,
            Project = Storage_Project.GB4,
            ProjectFolder = @"UserData\IxtelinCloud",
        };

        private IxtelinCloudService()
        {
        }

        /// <summary>
        /// Reads a setting; false (content null) when there is no such setting.
        /// </summary>
        public bool ReadSetting(string settingName, out string content)
        {
            lock (_sync)
            {
                Sync(DataSyncAction.UseCloud);
                if (!MainStorage.Instance.ReadSetting(_settingSpec, settingName, out content))
                {
                    content = null;
                }
                return content != null;
            }
        }

        /// <summary>
        /// Writes a setting and sends it to the cloud; false when it could not be stored.
        /// </summary>
        public bool WriteSetting(string settingName, string content)
        {
            lock (_sync)
            {
                if (!MainStorage.Instance.WriteSetting(_settingSpec, settingName, content))
                {
                    return false;
                }
                DataSyncStatus status = Sync(DataSyncAction.UseLocal);
                return status == DataSyncStatus.Success || status == DataSyncStatus.NotLoggedIn;
            }
        }

        /// <summary>
        /// The setting's content, or null when there is no such setting.
        /// </summary>
        public Task<string> ReadSettingAsync(string settingName)
        {
            return Task.Run(() =>
            {
                string content;
                ReadSetting(settingName, out content);
                return content;
            });
        }

        public Task<bool> WriteSettingAsync(string settingName, string content)
        {
            return Task.Run(() => WriteSetting(settingName, content));
        }

        private DataSyncStatus Sync(DataSyncAction onConflict)
        {
            var syncer = new DataSyncer();
            syncer.DataSyncConflict += request => onConflict;
            return syncer.CloudSync(_settingSpec.ProjectFolder);
        }
    }
}
