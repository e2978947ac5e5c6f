/*
 * View model for a timed update notification popup. ViewLoad stores the view and starts a one-shot
 * timer that closes the popup after five seconds. Close, Update and the timer callback all remove
 * that timer under _closeTimerLock, and whichever takes it first disposes it. Closed is raised by
 * the callback if it fired, otherwise by the command. Close then saves the announced version to
 * the user config and sends a message; Update brings up the main window and the update tip.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Settings;
using Ixtelin.UpdateClient;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.Main
{
    public class VMCortexUpdateNotification : BaseViewModel
    {
        #region Variable
        #region _view
        private FrameworkElement _view;
        #endregion

        #region _closeTimer
        private System.Threading.Timer _closeTimer;
        private readonly object _closeTimerLock = new object();
        /// <summary>
        /// Set to true only by the timer callback, inside the lock, and reset by ViewLoad; it tells
        /// the commands that Closed has already been raised.
        /// </summary>
        private bool _closedByTimer;
        #endregion
        #endregion

        #region Public
        public VMCortexUpdateNotification()
        {
            _closeCommand = new RelayCommand(Close, CanClose);
            _updateCommand = new RelayCommand(Update, CanUpdate);
        }
        #endregion

        #region Event
        #region Closed
        public event EventHandler<EventArgs> Closed;
        private void OnClosed()
        {
            // Copying to a local keeps the null check valid even if a handler is removed in
            // between, since OnClosed may also run on the timer's thread-pool thread.
            var closedHandler = Closed;
            if (closedHandler != null)
            {
                closedHandler(this, EventArgs.Empty);
            };
        }
        public void AddWeakClosedHandler(EventHandler<EventArgs> handler)
        {
            // ClosedEventName must match the event's name for WeakEventManager to find it;
            // listeners added this way are not kept alive by this view model.
            WeakEventManager<VMCortexUpdateNotification, EventArgs>.AddHandler(this, ClosedEventName, handler);
        }
        public void RemoveWeakClosedHandler(EventHandler<EventArgs> handler)
        {
            WeakEventManager<VMCortexUpdateNotification, EventArgs>.RemoveHandler(this, ClosedEventName, handler);
        }
        #endregion
        #endregion

        #region Property

        #region View
        public FrameworkElement View
        {
            get
            {
                return _view;
            }
        }
        #endregion
        #endregion

        #region Binding
        #region IsDuringClose
        public const string ClosedEventName = "Closed";

        public const string IsDuringClosePropertyName = "IsDuringClose";
        private bool _isDuringClose = false;
        public bool IsDuringClose
        {
            get
            {
                return _isDuringClose;
            }
        }
        #endregion

        #region CloseCommand
        private RelayCommand _closeCommand;
        /// <summary>
        /// Gets the CloseCommand.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
        }
        /// <summary>
        /// The method is async void, so any failure, including one after the await, is only caught
        /// by this try block. IsDuringClose stays true until the save finishes, so CanClose blocks
        /// a second run meanwhile.
        /// </summary>
        private async void Close()
        {
            try
            {
                SetIsDuringClose(true);

                // If the callback already fired, it has raised Closed itself, so the event is
                // skipped here.
                bool closedByTimer = StopCloseTimer();

                if (!closedByTimer)
                    OnClosed();
                var version = IxtelinUpdateService.Instance.NewVersion;
                var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                // Persisting is skipped when there is no new version string or no UserConfig in
                // the repository.
                if (!string.IsNullOrEmpty(version) && userConfig != null)
                {
                    userConfig.LatestCortexUpdateNotificationVersion = version;
                    await ConfigService.SaveUserConfigAsync(userConfig);
                }

                // Sent with a null payload whether or not the config was saved, and only after
                // Closed.
                Messenger.Default.Send<ShowIconCortexUpdateNotificationMessage>(null);
            }
            catch (Exception ex)
            {
                // The error is only logged, not rethrown; the finally block still clears the flag
                // so the command becomes usable again.
                var errMsg = string.Format("[VMCortexUpdateNotification] Close failed.\r\n{0}", ex);
                UtilityHelper.PrintLog(errMsg, writable: true);
            }
            finally
            {
                SetIsDuringClose(false);
            }
        }

        /// <summary>
        /// Takes the auto-close timer out under its lock and disposes it; true when the timer's
        /// callback has already raised Closed.
        /// </summary>
        private bool StopCloseTimer()
        {
            System.Threading.Timer closeTimer;
            bool closedByTimer;
            // Reading and clearing the field in one locked step means only one of this method and
            // the callback gets a non-null timer, so the timer is disposed once.
            lock (_closeTimerLock)
            {
                closeTimer = _closeTimer;
                _closeTimer = null;
                closedByTimer = _closedByTimer;
            }
            if (closeTimer != null)
            {
                closeTimer.Dispose();
            }
            return closedByTimer;
        }

        private bool CanClose()
        {
            return !_isDuringClose;
        }
        private void SetIsDuringClose(bool isDuring)
        {
            _isDuringClose = isDuring;
            // The bound control re-queries CanClose only when CanExecuteChanged is raised.
            RaiseCloseCanExecuteChanged();
            RaisePropertyChanged(IsDuringClosePropertyName);
        }
        private void RaiseCloseCanExecuteChanged()
        {
            if (_closeCommand != null)
                _closeCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region IsDuringUpdate
        public const string IsDuringUpdatePropertyName = "IsDuringUpdate";
        private bool _isDuringUpdate = false;
        public bool IsDuringUpdate
        {
            get
            {
                return _isDuringUpdate;
            }
        }
        #endregion

        #region UpdateCommand
        private RelayCommand _updateCommand;
        /// <summary>
        /// Gets the UpdateCommand.
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                return _updateCommand;
            }
        }
        /// <summary>
        /// Runs synchronously, so IsDuringUpdate is true only for the length of this call.
        /// </summary>
        private void Update()
        {
            try
            {
                SetIsDuringUpdate(true);

                bool closedByTimer = StopCloseTimer();

                if (!closedByTimer)
                    OnClosed();

                // Runs the Show routed command with the main window as its target.
                Ixtelin.Evnelia.Model.System.AppCommands.Show.Execute(null, Application.Current.MainWindow);

                var newUpdateTip = ViewModelLocator.NewUpdateTipVM;
                var updateList = IxtelinUpdateService.Instance.UpdateList;
                // The tip is shown only for a non-null, non-empty update list.
                if (updateList != null && updateList.Any())
                {
                    newUpdateTip.Show(updateList);
                }
            }
            catch (Exception ex)
            {
                var errMsg = string.Format("[VMCortexUpdateNotification] Update failed.\r\n{0}", ex);
                UtilityHelper.PrintLog(errMsg, writable: true);
            }
            finally
            {
                SetIsDuringUpdate(false);
            }
        }

        private bool CanUpdate()
        {
            return !_isDuringUpdate;
        }
        private void SetIsDuringUpdate(bool isDuring)
        {
            _isDuringUpdate = isDuring;
            RaiseUpdateCanExecuteChanged();
            RaisePropertyChanged(IsDuringUpdatePropertyName);
        }
        private void RaiseUpdateCanExecuteChanged()
        {
            if (_updateCommand != null)
                _updateCommand.RaiseCanExecuteChanged();
        }
        #endregion
        #endregion

        #region Method
        public void ViewLoad(FrameworkElement view)
        {
            _view = view;

            lock (_closeTimerLock)
            {
                _closedByTimer = false;
                // A due time of 5000 ms with an infinite period makes the callback fire once, five
                // seconds after the view loads.
                _closeTimer = new System.Threading.Timer(CloseTimerCallback, null, 5000, System.Threading.Timeout.Infinite);
            }
        }
        public void ViewUnload()
        {
        }
        private void CloseTimerCallback(object state)
        {
            System.Threading.Timer closeTimer;
            lock (_closeTimerLock)
            {
                closeTimer = _closeTimer;
                // A null timer means Close or Update has already stopped it, so the callback
                // returns without raising Closed.
                if (closeTimer == null)
                    return;
                _closeTimer = null;
                _closedByTimer = true;
            }
            closeTimer.Dispose();

            // Closed is raised here on a thread-pool thread, so handlers of this path do not run
            // on the UI thread.
            OnClosed();
        }
        #endregion
    }
}
