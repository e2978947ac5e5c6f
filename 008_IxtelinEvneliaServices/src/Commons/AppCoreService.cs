/*
 * Tracks a single app-core status and announces each change over the shared Messenger with the
 * token AppCore_StatusChangedMessage. Init and Release switch between Initialized and
 * Uninitialized. Setting the current status again sends nothing.
 */
using System.Threading.Tasks;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.Services.Commons
{
    public class AppCoreService
    {
        private static AppCoreService _default;
        public static AppCoreService Default
        {
            get { return _default; }
        }

        private readonly object _sendSync = new object();
        /// <summary>
        /// Tail of the chain of send tasks; it starts completed so the first message goes out at
        /// once.
        /// </summary>
        private Task _lastSendTask = Task.FromResult(0);

        private AppCoreStatuses _status;
        public AppCoreStatuses Status
        {
            get { return _status; }
        }

        static AppCoreService()
        {
            _default = new AppCoreService();
        }

        public AppCoreService()
        {
        }

        public void Init()
        {
            SetStatus(AppCoreStatuses.Initialized);
        }

        public void Release()
        {
            SetStatus(AppCoreStatuses.Uninitialized);
        }

        private void SetStatus(AppCoreStatuses status)
        {
            if (_status == status)
            {
                return;
            }

            _status = status;
            SendStatusChangedMessage(status);
        }

        private void SendStatusChangedMessage(AppCoreStatuses status)
        {
            lock (_sendSync)
            {
                // Each message is chained after the previous one on the thread pool, so listeners
                // see changes in the order they were set and the caller is not blocked. The catch
                // keeps a failing listener from breaking the chain.
                _lastSendTask = _lastSendTask.ContinueWith(_ =>
                {
                    try
                    {
                        Messenger.Default.Send<NotificationMessage<AppCoreStatuses>>(new NotificationMessage<AppCoreStatuses>(status), @"AppCore_StatusChangedMessage");
                    }
                    catch
                    {
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}
