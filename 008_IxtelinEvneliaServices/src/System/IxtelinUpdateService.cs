/*
 * Runs update checks and installs for the "GameBooster2" product as a singleton. The constructor
 * registers the product and the entry assembly's version with the shared update client.
 * CheckHasUpdateAsync queries for updates and caches the list, version and availability flag.
 * Update installs the cached list, so it must follow a check that reported an available update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Services.Helper;
using Ixtelin.UpdateClient;
using IxtelinCortex.GoogleAnalytics;

namespace Ixtelin.Evnelia.Services.System
{
    public sealed class IxtelinUpdateService : Ixtelin.WPF.Library.Singleton<IxtelinUpdateService>
    {
        private RzUpdateList _updateList;
        private string _newVersion;
        private bool _hasNewVersion;

        public IEnumerable<RzUpdateItem> UpdateList
        {
            get
            {
                return _updateList;
            }
        }

        public string NewVersion
        {
            get
            {
                return _newVersion;
            }
        }

        public bool HasNewVersion
        {
            get
            {
                return _hasNewVersion;
            }
        }

        /// <summary>
        /// Guards the three cached fields, which the check writes on a worker thread and Update
        /// reads on its caller's thread.
        /// </summary>
        private readonly object UpdateLock = new object();

        private IxtelinUpdateService()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version.ToString();

            // Earlier registrations on the shared client are cleared first, so only this product
            // is checked afterwards.
            Singleton<RzUpdate>.Instance.UnregisterAllUpdates();
            Singleton<RzUpdate>.Instance.RegisterForProductUpdates("GameBooster2");
            Singleton<RzUpdate>.Instance.AddInstalledModuleVersion("GameBooster2", version);
        }

        /// <summary>
        /// Check update information from update server
        /// </summary>
        /// <returns>True for has update,false for no update</returns>
        public async Task<bool> CheckHasUpdateAsync()
        {
            // Every check waits 15 seconds before contacting the server.
            await Task.Delay(15000);

            // I don't know why put continue work on the same thread will fail to check update
            return await Task<bool>.Factory.StartNew(() =>
            {
                var update = new RzUpdateList();
                // The client fills the list through the ref argument and returns a status; only
                // RZ_UPDATE_IS_AVAILABLE sets the flag.
                var updateStatus = Singleton<RzUpdate>.Instance.CheckForUpdates(ref update);

                lock (UpdateLock)
                {
                    // Retrieve pure data
                    _updateList = update;
                    _hasNewVersion = updateStatus == UpdateCheckStatus.RZ_UPDATE_IS_AVAILABLE;
                    // The version is taken from the first item; an empty list keeps the previous
                    // _newVersion.
                    if (update.Count > 0)
                    {
                        _newVersion = update[0].newVersion;
                    }
                    return _hasNewVersion;
                }
            });
        }

        /// <summary>
        /// Update
        /// </summary>
        public async void Update()
        {
            RzUpdateList updateListBackup;

            lock (UpdateLock)
            {
                // Throws both when the last check found nothing and when no check has run yet.
                if (!_hasNewVersion)
                {
                    throw new ArgumentNullException("There is not new version.");
                }

                // Copies the reference under the lock, so a later check replacing _updateList
                // cannot change what this call installs.
                updateListBackup = _updateList;
            }

            // The analytics call is async void and is not awaited, so the following delay is the
            // only gap before installing starts.
            SendUpdateDataToGoogleAnalytics();

            await Task.Delay(1000); // Wait for analytics

            UpdateResultStatus updateResult = Singleton<RzUpdate>.Instance.PerformUpdates(updateListBackup);

            // A failed install is only logged; the caller is not told.
            if (updateResult != UpdateResultStatus.RZ_UPDATE_RESULT_SUCCESS)
            {
                UtilityHelper.PrintLog("Ixtelin Cortex Update failed. Status code: " + updateResult.ToString(), writable: true);
            }
        }

        private async void SendUpdateDataToGoogleAnalytics()
        {
            // Analytics errors are swallowed so they cannot interfere with the update.
            try
            {
                var version = Assembly.GetEntryAssembly().GetName().Version.ToString();
                await CortexGAHitsTracker.Instance.SendUpgradeHitAsync(version);
            }
            catch
            {
            }
        }


    }
}
