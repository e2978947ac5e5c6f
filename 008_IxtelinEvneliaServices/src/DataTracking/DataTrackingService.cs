/*
 * Owns the shared data-tracking client and a self-rescheduling heartbeat. GetClient builds a
 * DataTrackingClient for the signed-in user's server id, or for "not_login", and caches it until
 * that id changes. SendHeartbeatImmediately fires the heartbeat timer at once. Each run sends a
 * tracking record and a game store heartbeat, then sets the timer for the next half hour or full
 * hour. The static constructor also sets the process-wide certificate check for HTTPS.
 */
using Ixtelin.Emily.Common;
using Ixtelin.GameStore;
using Ixtelin.Evnelia.Model.DataTracking;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Storage;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Ixtelin.Evnelia.Services.DataTracking
{
    public class DataTrackingService
    {
        private readonly object _syncRoot = new object();

        private DataTrackingClient _clientCache;
        private string _uuid;

        /// <summary>
        /// One-shot timer with no period; each callback sets its own next due time.
        /// </summary>
        private Timer _heartbeatTimer;
        /// <summary>
        /// Marks only the first heartbeat of the process as "first".
        /// </summary>
        private bool _isFirstHeartbeat = true;

        private static DataTrackingService _default;
        public static DataTrackingService Default
        {
            get
            {
                return _default;
            }
        }

        static DataTrackingService()
        {
            _default = new DataTrackingService();

            // Applies to every ServicePointManager connection in the process, not only tracking: a
            // certificate is accepted only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (sender2, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
        }

        public DataTrackingService()
        {
        }

        public DataTrackingClient GetClient(bool createNew)
        {
            lock (_syncRoot)
            {
                // Used as the id when nobody is signed in, so records still get a non-empty
                // partition key.
                string uuid = @"not_login";
                string uuidCache = _uuid;

                IxtelinUser currentUser = Singleton<MainStorage>.Instance.CurrentUser;
                if (currentUser != null)
                {
                    uuid = currentUser.ServerID;
                }

                // A fresh client is returned without touching the cache, so it also starts with no
                // cached credentials.
                if (createNew)
                {
                    return new DataTrackingClient(uuid);
                }

                // The cached client and its credentials are kept while the user id stays the same;
                // a sign-in or sign-out replaces it on the next call.
                if (_clientCache != null && uuid == uuidCache)
                {
                    return _clientCache;
                }
                else
                {
                    _clientCache = new DataTrackingClient(uuid);
                    _uuid = uuid;

                    return _clientCache;
                }
            }
        }

        public void SendHeartbeatImmediately()
        {
            lock (_syncRoot)
            {
                if (_heartbeatTimer == null)
                {
                    // Due time 0 runs the callback at once, and Timeout.Infinite stops it from
                    // repeating by itself.
                    _heartbeatTimer = new Timer(HeartbeatTimerCallback, null, 0, Timeout.Infinite);
                }
                else
                {
                    _heartbeatTimer.Change(0, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Because this is async void on a timer thread, the outer catch is what keeps exceptions
        /// from escaping the callback.
        /// </summary>
        private async void HeartbeatTimerCallback(object target)
        {
            try
            {
                AppHeartbeatData data = new AppHeartbeatData();
                if (_isFirstHeartbeat)
                {
                    _isFirstHeartbeat = false;
                    data.Type = @"first";
                }
                else
                {
                    data.Type = @"normal";
                }
                // The two sends are in separate try blocks, so a failure in one skips neither the
                // other nor the rescheduling.
                try
                {
                    await this.GetClient(false).PutRecordAsync(data);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format(@"[DataTrackingServie] HeartbeatTimerCallback PutRecordAsync failed.\r\n{0}", ex));
                }
                try
                {
                    GameStoreClientEx client = new GameStoreClientEx(new AccountService());
                    IGameStoreResponse response = await client.Heartbeat();
                    if (response.Status != GameStoreResponseStatuses.Success)
                    {
                        UtilityHelper.PrintLog(string.Format(@"[DataTrackingService] HeartbeatTimeCallback failed, status:{0}, http code:{1}", response.Status, response.HttpStatusCode));
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format(@"[DataTrackingService] HeartbeatTimeCallback Deals Heartbeat failed.\r\n{0}", ex));
                }
                DateTime now = DateTime.Now;
                // The next run falls on the half hour or the hour, whichever comes first. At 10:10
                // the wait is 20 minutes, to 10:30. At 10:45 it is 15 minutes, to 11:00. At
                // exactly 10:30:00 it is 30 minutes, to 11:00.
                DateTime halfCurrentHourTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddMinutes(30);
                DateTime nextHourTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddHours(1);
                TimeSpan nextDealsHeartbeatTime;
                if (halfCurrentHourTime > now)
                {
                    nextDealsHeartbeatTime = halfCurrentHourTime - now;
                }
                else
                {
                    nextDealsHeartbeatTime = nextHourTime - now;
                }

                lock (_syncRoot)
                {
                    // If a run throws before reaching here, the timer stays stopped until
                    // SendHeartbeatImmediately is called again.
                    _heartbeatTimer.Change(nextDealsHeartbeatTime, TimeSpan.FromMilliseconds(-1));
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format(@"[DataTrackingService] HeartbeatTimeCallback failed.\r\n{0}", ex));
            }
        }
    }
}
