using System;
using System.Threading.Tasks;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public enum VMCheckVersionStatuses
    {
        None,
        Checking,
        ConnectionError,
        Success,
        PackageOutdated
    }

    /// <summary>
    /// Before the store opens, asks the store for the newest client version: when the store no longer serves this
    /// client, the store page is not shown and the user is told to update. The answer is kept for the rest of the run.
    /// </summary>
    public class VMCheckVersion : BaseViewModel
    {
        private readonly IGameStoreClientEx _client;
        private readonly Func<object> _navigationTarget;
        private VMCheckVersionStatuses _status;

        public VMCheckVersion(IGameStoreClientEx client, Func<object> navigationTarget)
        {
            _client = client;
            _navigationTarget = navigationTarget;
        }

        public static bool? IsVersionCompatiable { get; private set; }

        public event EventHandler CheckCompleted;

        public VMCheckVersionStatuses Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        public object GetNavigationTarget()
        {
            return _navigationTarget == null ? null : _navigationTarget();
        }

        public async Task InitAsync()
        {
            Status = VMCheckVersionStatuses.Checking;
            try
            {
                // The store answers a client it no longer serves with ClientVersionIncompatible; a newer release alone
                // doesn't keep a served client out of the store.
                IGameStoreResponse<NewestVersionInfo> response = await _client.GetNewestVersionInfoAsync();
                if (response.Status == GameStoreResponseStatuses.ClientVersionIncompatible)
                {
                    IsVersionCompatiable = false;
                    Status = VMCheckVersionStatuses.PackageOutdated;
                }
                else if (response.Status != GameStoreResponseStatuses.Success || response.Data == null)
                {
                    Status = VMCheckVersionStatuses.ConnectionError;
                }
                else
                {
                    IsVersionCompatiable = true;
                    Status = VMCheckVersionStatuses.Success;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMCheckVersion] check failed.\r\n{0}", ex));
                Status = VMCheckVersionStatuses.ConnectionError;
            }

            EventHandler handler = CheckCompleted;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
