/*
 * Drives the modal tip shown while a game save uploads, following a GameSave's progress and
 * reporting through the Close event how the tip ended. Setting GameSave subscribes to its
 * PropertyChanged. Those notifications copy TotalBytes and, once UploadedBytes equals TotalBytes,
 * close the window and raise Close with SyncCompleted. A three-second DispatcherTimer started in
 * the constructor refreshes the save's remaining-time estimate, and a messenger registration turns
 * the skip option off while saves are being covered.
 */
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{    
    public class VMSyncingGameSaveTip : BaseViewModel
    {
        public event EventHandler<SyncingGameSaveTipVMCloseEventArgs> Close;
        private void OnClose(SyncingGameSaveTipVMCloseEventArgs args)
        {
            // Every path that raises Close stops the timer here, including WaitForCompleted, so
            // the remaining-time refreshes end with the first close.
            _remainTimeUpdateTimer.Stop();
            // With WaitForCompleted the subscription is kept, so a later upload completion still
            // reaches GameSave_PropertyChanged and raises Close again with SyncCompleted.
            if (_gameSave != null && args.Mode != SyncingGameSaveProcessMode.WaitForCompleted)
            {
                _gameSave.PropertyChanged -= GameSave_PropertyChanged;
            }

            EventHandler<SyncingGameSaveTipVMCloseEventArgs> handler = this.Close;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        /// <summary>
        /// Created and started in the constructor, so it ticks from construction until OnClose,
        /// even while GameSave is still null.
        /// </summary>
        private DispatcherTimer _remainTimeUpdateTimer;

        public const string GameSavePropertyName = "GameSave";
        private GameSave _gameSave = null;
        public GameSave GameSave
        {
            get
            {
                return _gameSave;
            }

            set
            {
                if (_gameSave != value)
                {
                    // The previous save is unhooked before it is replaced, so only the current
                    // save can drive progress updates and closing.
                    if (_gameSave != null)
                    {
                        _gameSave.PropertyChanged -= GameSave_PropertyChanged;
                    }
                    _gameSave = value;
                    RaisePropertyChanged(GameSavePropertyName);

                    if (GameSave != null)
                    {
                        GameSave.PropertyChanged += GameSave_PropertyChanged;
                    }
                }
            }
        }

        public const string TotalBytesPropertyName = "TotalBytes";
        private long _totalBytes = 0;
        public long TotalBytes
        {
            get
            {
                return _totalBytes;
            }

            set
            {
                if (_totalBytes != value)
                {
                    _totalBytes = value;
                    RaisePropertyChanged(TotalBytesPropertyName);
                }
            }
        }

        public const string IsEnableSkipSyncPropertyName = "IsEnableSkipSync";
        /// <summary>
        /// Backs IsEnableSkipSync and starts true, so skipping is available until a cover begins.
        /// </summary>
        private bool _isEnableSync = true;
        public bool IsEnableSkipSync
        {
            get
            {
                return _isEnableSync;
            }

            set
            {
                if (_isEnableSync != value)
                {
                    _isEnableSync = value;
                    RaisePropertyChanged(IsEnableSkipSyncPropertyName);
                }
            }
        }

        public VMSyncingGameSaveTip()
        {
            MessengerInstance.Register<NotificationMessage<CoverGameSavesNotifyMesssage>>(this, (msg) =>
            {
                // Any state other than Beginning re-enables skipping, so the option is off only
                // from a Beginning message until the next message with another state.
                if(msg.Content.State == CoverGameSavesNotifyMesssage.CoverState.Beginning)
                {
                    IsEnableSkipSync = false;
                }
                else
                {
                    IsEnableSkipSync = true;
                }
            });

            _remainTimeUpdateTimer = new DispatcherTimer();
            // Every three seconds the tick asks the current save to recompute its remaining time.
            // Ticks while no save is set do nothing.
            _remainTimeUpdateTimer.Interval = TimeSpan.FromSeconds(3);
            _remainTimeUpdateTimer.Tick += RemainTimeUpdateTimer_Tick;
            _remainTimeUpdateTimer.Start();
        }

        private RelayCommand _runGameImmediateCommand;
        public ICommand RunGameImmediateCommand
        {
            get
            {
                return _runGameImmediateCommand ?? (_runGameImmediateCommand = new RelayCommand(RunGameImmediate));
            }
        }

        void RunGameImmediate()
        {
            // Here Close handlers run before the modal window closes, whereas on upload completion
            // the window closes first.
            OnClose(new SyncingGameSaveTipVMCloseEventArgs(SyncingGameSaveProcessMode.RunGameImmediate));
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        private RelayCommand _waitForSyncCompletedCommand;
        public ICommand WaitForSyncCompletedCommand
        {
            get
            {
                return _waitForSyncCompletedCommand ?? (_waitForSyncCompletedCommand = new RelayCommand(WaitForSyncCompleted));
            }
        }

        void WaitForSyncCompleted()
        {
            OnClose(new SyncingGameSaveTipVMCloseEventArgs(SyncingGameSaveProcessMode.WaitForCompleted));
			ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }        

        private async void GameSave_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Completion is detected by equal counts, so a change to UploadedBytes while both
            // counts are still 0 also closes the tip.
            if (e.PropertyName == "UploadedBytes" && GameSave.UploadedBytes == GameSave.TotalBytes)
            {
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                // The window closes at once, but Close with SyncCompleted is raised only after a
                // one-second delay. Because this handler is async void, the save raising
                // PropertyChanged does not wait for that delay.
                await System.Threading.Tasks.Task.Delay(1000);
                OnClose(new SyncingGameSaveTipVMCloseEventArgs(SyncingGameSaveProcessMode.SyncCompleted));
            }
            else if (e.PropertyName == TotalBytesPropertyName && GameSave.TotalBytes > 0)
            {
                TotalBytes = GameSave.TotalBytes;
            }            
        }

        private void RemainTimeUpdateTimer_Tick(object sender, EventArgs e)
        {
            if (GameSave != null)
            {
                GameSave.RefreshSyncStillNeedTime();
            }
        }
    }
}
