/*
 * Tracks whether the current user is in the sweepstake and how far they are through its two
 * enrollment steps (Dropbox linked, game save synced). The singleton Default must be given a uuid
 * through Init, which subscribes to network-change messages and starts a background HTTP GET whose
 * integer body becomes SweepstakeState. Offline status, manual offline mode, a blank uuid and any
 * request failure all fall back to NotOn. The step flags are stored as XML in a cloud setting
 * named per login and cached in _configCache. Reset undoes Init, and the Task methods run the
 * blocking config calls on the thread pool.
 */
using Microsoft.Win32;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.IxtelinCloudservices;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Ixtelin.Evnelia.Services.Utilities
{
    /// <summary>
    /// Property setters go through the base class Set helper rather than assigning fields directly.
    /// </summary>
    public class SweepstakeService : ObservableObject
    {
        /// <summary>
        /// Assigned once by the static constructor, and the constructor is private, so this is the
        /// only instance.
        /// </summary>
        public static SweepstakeService Default { get; private set; }

        /// <summary>
        /// Both base URLs come from application settings and are read on every call, not cached.
        /// </summary>
        public static string SweepstakeEnrollBaseUrl { get { return Properties.Settings.Default.SweepstakeEnrollBaseUrl; } }
        public static string SweepstakeStateBaseUrl { get { return Properties.Settings.Default.SweepstakeStateBaseUrl; } }

        /// <summary>
        /// Stays null until GetConfig or SaveConfig first runs, and Reset sets it back to null.
        /// </summary>
        private SweepstakeConfig _configCache;
        /// <summary>
        /// NotOn is both the starting value and the fallback for every failure path below.
        /// </summary>
        private SweepstakeStates _sweepstakeState = SweepstakeStates.NotOn;
        private bool _isInited;
        private string _uuid;

        public bool IsInited
        {
            get { return _isInited; }
            private set { Set(() => IsInited, ref _isInited, value); }
        }

        public string UUID
        {
            get { return _uuid; }
            private set { Set(() => UUID, ref _uuid, value); }
        }

        public SweepstakeStates SweepstakeState
        {
            get { return _sweepstakeState; }
            private set { Set(() => SweepstakeState, ref _sweepstakeState, value); }
        }

        private SweepstakeService()
        {
        }

        static SweepstakeService()
        {
            Default = new SweepstakeService();
        }

        public static Uri GetSweepstakeStateUri(string uuid)
        {
            var builder = new UriBuilder(SweepstakeStateBaseUrl);
            // Setting Query replaces any query string already present in the configured base URL.
            builder.Query = $"ACT=34&action=kel_sweepstake&uuid={uuid}";
            return builder.Uri;
        }

        public static Uri GetSweepstakeEnrollUri(string uuid, bool isDropboxLinked, bool isGameSynced)
        {
            var builder = new UriBuilder(SweepstakeEnrollBaseUrl);
            // Each flag becomes 1 or 0, so linked but not synced gives step1=1&step2=0.
            builder.Query = $"uuid={uuid}&step1={(isDropboxLinked ? 1 : 0)}&step2={(isGameSynced ? 1 : 0)}";
            return builder.Uri;
        }

        /// <summary>
        /// Init may run only once until Reset is called, and a second call throws. It returns
        /// before SweepstakeState changes, because the state fetch is fire-and-forget.
        /// </summary>
        public void Init(string uuid, Dispatcher dispatcher)
        {
            if (IsInited)
            {
                throw new InvalidOperationException("The SweepstakeService was already been initialiazed.");
            }

            UUID = uuid;
            IsInited = true;

            Messenger.Default.Register<NotificationMessage<NetworkChangedNotifyMessage>>(this, NetworkChangedMessage);
            RefreshSweepstakeStateAsync();
        }

        /// <summary>
        /// Does nothing when not initialized. Otherwise it restores the starting values and drops
        /// every message subscription for this instance, so Init can run again.
        /// </summary>
        public void Reset()
        {
            if (!IsInited)
            {
                return;
            }

            IsInited = false;
            UUID = "";
            SweepstakeState = SweepstakeStates.NotOn;
            _configCache = null;
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Overlapping refreshes each assign the
        /// state, and the one that finishes last wins.
        /// </summary>
        public async void RefreshSweepstakeStateAsync()
        {
            SweepstakeState = await InnerGetSweepstakeStateAsync();
        }

        public Uri GetSweepstakeStateUri()
        {
            return GetSweepstakeStateUri(UUID);
        }

        public Uri GetSweepstakeEnrollUri()
        {
            // GetConfig may read the cloud setting synchronously, which is why the Task variant
            // below wraps this call in Task.Run.
            var config = GetConfig();
            return GetSweepstakeEnrollUri(UUID, config.DropboxLinked, config.GameSaveSynced);
        }

        public async Task<Uri> GetSweepstakeEnrollUriTask()
        {
            return await Task.Run(() =>
            {
                return GetSweepstakeEnrollUri();
            });
        }

        /// <summary>
        /// The cache is returned directly only when both steps are already true. Any other cached
        /// value is read again from the cloud on every call.
        /// </summary>
        public SweepstakeConfig GetConfig()
        {
            if (_configCache != null && _configCache.DropboxLinked && _configCache.GameSaveSynced)
            {
                return _configCache;
            }

            // Get from cloud, if we can't retrieve the config, which is also equal to the config does not contain DropboxLinked and GameSaveSynced,
            // we will default to our default configs
            // (this usually happends when user haven't login)
            string ixtelinCloudSettingName = GetIxtelinCloudSettingName();
            // With no logged-in profile there is no setting name, so whatever is already cached,
            // or a new default, is returned.
            if (!string.IsNullOrEmpty(ixtelinCloudSettingName))
            {
                string storedSettingContent;
                IxtelinCloudService.Default.ReadSetting(ixtelinCloudSettingName, out storedSettingContent);

                if (!string.IsNullOrWhiteSpace(storedSettingContent))
                {
                    // A failed deserialization is only logged, and the previous cache value stays
                    // in place.
                    Try(() =>
                    {
                        _configCache = XmlHelper.Deserialize<SweepstakeConfig>(storedSettingContent);
                    });
                }
            }

            // If nothing was cached or loaded, a default with both flags false is created and
            // kept.
            return _configCache ?? (_configCache = SweepstakeConfig.CreateDefault());
        }

        /// <summary>
        /// Flags can only move from false to true. For example, a stored (linked=true,
        /// synced=false) called with (false, true) saves (true, true).
        /// </summary>
        public void SaveSweepstakeProcedure(bool dropboxLinked, bool gamesaveSynced)
        {
            // config is usually the cached instance itself, so the assignments below change the
            // cache before SaveConfig copies it.
            var config = GetConfig();
            if (config.GameSaveSynced && config.DropboxLinked)  // We don't need save if already linked and sync
            {
                return;
            }

            config.DropboxLinked = config.DropboxLinked ? true : dropboxLinked;
            config.GameSaveSynced = config.GameSaveSynced ? true : gamesaveSynced;

            SaveConfig(config);
        }

        /// <summary>
        /// Updates the cache in place with CopyTo, so objects already handed out by GetConfig see
        /// the new values, and then writes to the cloud when a user is logged in.
        /// </summary>
        public void SaveConfig(SweepstakeConfig config)
        {
            if (_configCache == null)
            {
                _configCache = SweepstakeConfig.CreateDefault();
            }

            // Stays empty for a null config, and GetConfig treats an empty stored setting as
            // absent.
            string serializedSettingContent = "";
            if (config != null)
            {
                serializedSettingContent = XmlHelper.Serialize(config);
                config.CopyTo(_configCache);
            }
            else
            {
                // A null config resets the cache to defaults instead of leaving the old values.
                var defaultConfig = SweepstakeConfig.CreateDefault();
                defaultConfig.CopyTo(_configCache);
            }

            string ixtelinCloudSettingName = GetIxtelinCloudSettingName();
            // Without a login, only the in-memory cache changes and nothing is persisted.
            if (!string.IsNullOrEmpty(ixtelinCloudSettingName))
            {
                IxtelinCloudService.Default.WriteSetting(ixtelinCloudSettingName, serializedSettingContent);
            }
        }

        /// <summary>
        /// These wrappers move the synchronous cloud read and write off the calling thread.
        /// </summary>
        public async Task<SweepstakeConfig> GetConfigTask()
        {
            return await Task.Run(() =>
            {
                return GetConfig();
            });
        }

        public async Task SaveSweepstakeProcedureTask(bool dropboxLinked, bool gamesaveSynced)
        {
            await Task.Run(() =>
            {
                SaveSweepstakeProcedure(dropboxLinked, gamesaveSynced);
            });
        }

        public async Task SaveConfigTask(SweepstakeConfig config)
        {
            await Task.Run(() =>
            {
                SaveConfig(config);
            });
        }

        /// <summary>
        /// The setting is keyed by the LoginID of the UserProfile entry in DataRepository. It is
        /// null when no profile is stored, which callers use to skip cloud access.
        /// </summary>
        private static string GetIxtelinCloudSettingName()
        {
            var logined = DataRepository.Default["UserProfile"] as UserProfile;
            return logined == null ? null : $"{logined.LoginID}_SweepstakeConfig";
        }

        /// <summary>
        /// A null message or content is ignored. Offline forces NotOn at once, Online fetches
        /// again, and any other status leaves the state unchanged.
        /// </summary>
        private void NetworkChangedMessage(NotificationMessage<NetworkChangedNotifyMessage> msg)
        {
            if (msg?.Content != null)
            {
                switch (msg.Content.Status)
                {
                    case NetworkStatus.Offline:
                        SweepstakeState = SweepstakeStates.NotOn;
                        break;
                    case NetworkStatus.Online:
                        RefreshSweepstakeStateAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Skips the request and returns NotOn when the uuid is blank or the user is in manual
        /// offline mode. Otherwise it performs a GET and parses the body as an integer.
        /// </summary>
        private async Task<SweepstakeStates> InnerGetSweepstakeStateAsync()
        {
            // Captured before the await so the log lines name this method.
            var methodDes = UtilityHelper.GetMethodDescription();
            if (string.IsNullOrWhiteSpace(UUID))
            {
                return SweepstakeStates.NotOn;
            }

            var logined = DataRepository.Default["UserConfig"] as UserConfig;
            if (logined != null)
            {
                if (logined.ManualOfflineMode)
                {
                    return SweepstakeStates.NotOn;
                }
            }

            var sweepstakeState = SweepstakeStates.NotOn;
            var uri = GetSweepstakeStateUri(UUID);

            // The callback also receives error responses carried by a WebException, so this status
            // check is what keeps those as NotOn.
            await TryWebGetAsync(uri, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    UtilityHelper.PrintLog($"HttpError {methodDes}, {(int)response.StatusCode}, url: {uri.AbsoluteUri}");
                    return;
                }

                using (var stream = response.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    var responseResult = reader.ReadToEnd();
                    int result;
                    // A body of "1" becomes Enrolled. A non-numeric body leaves the value at
                    // NotOn.
                    if (int.TryParse(responseResult, out result))
                    {
                        sweepstakeState = (SweepstakeStates)result;
                    }
                }
            });
            UtilityHelper.PrintLog($"{methodDes} get state: {sweepstakeState}, url: {uri.AbsoluteUri}");
            return sweepstakeState;
        }

        /// <summary>
        /// Exceptions from the request and from the callback are logged rather than thrown to the
        /// caller.
        /// </summary>
        private static async Task TryWebGetAsync(Uri uri, Action<HttpWebResponse> action)
        {
            var callerDes = UtilityHelper.GetCallerMethodDescription(uri.ToString());
            if (uri != null && action != null)
            {
                try
                {
                    var request = WebRequest.Create(uri) as HttpWebRequest;
                    request.Method = "GET";
                    request.Timeout = 60000; // one minute timeout
                    // The same one-minute limit is applied to reading and writing the response
                    // stream.
                    request.ReadWriteTimeout = request.Timeout;

                    using (var response = (await request.GetResponseAsync()) as HttpWebResponse)
                    {
                        action(response);
                    }
                }
                catch (WebException webException)
                {
                    var response = webException.Response as HttpWebResponse;
                    //Web exception could have response, normally it only contain non- 200 status
                    if (response != null)
                    {
                        UtilityHelper.PrintLog($"HttpError {callerDes} {(int)response.StatusCode}");

                        try
                        {
                            // Disposing the error response here matches the using block on the
                            // success path.
                            using (response)
                            {
                                action(response);
                            }
                        }
                        catch (Exception ex2)
                        {
                            UtilityHelper.PrintLog($"Error {callerDes} {ex2}");
                        }
                    }
                    else
                    {
                        UtilityHelper.PrintLog($"Error {callerDes} {webException}");
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog($"Error {callerDes} {ex}");
                }
            }
        }

        /// <summary>
        /// Swallows any exception from callback and logs only its message, tagged with the calling
        /// method.
        /// </summary>
        private static void Try(Action callback)
        {
            var callerDes = UtilityHelper.GetCallerMethodDescription();
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"Error: {callerDes} {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Holds the two enrollment-step flags, persisted as XML in the per-login cloud setting.
    /// </summary>
    public class SweepstakeConfig
    {
        public bool DropboxLinked { get; set; }
        public bool GameSaveSynced { get; set; }

        public static SweepstakeConfig CreateDefault()
        {
            return new SweepstakeConfig
            {
                DropboxLinked = false,
                GameSaveSynced = false,
            };
        }

        /// <summary>
        /// Copies into an existing instance so the cached object keeps its identity.
        /// </summary>
        public void CopyTo(SweepstakeConfig other)
        {
            other.DropboxLinked = DropboxLinked;
            other.GameSaveSynced = GameSaveSynced;
        }
    }

    /// <summary>
    /// 0 and 1 match the integers parsed from the state response, and NotOn (-1) is the local
    /// fallback.
    /// </summary>
    public enum SweepstakeStates
    {
        NotOn = -1,
        NotEnrolled = 0,
        Enrolled = 1,
    }
}
