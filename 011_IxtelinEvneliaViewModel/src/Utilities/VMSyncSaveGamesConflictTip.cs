/*
 * Holds the state of a dialog shown when a game's cloud save and local save conflict, and turns
 * the user's choice into one ProcessSyncConflict event. Callers fill ConflictGameName, both
 * timestamps and CurrentCloudType, and the view binds to these and to IsSyncToCloud. Both commands
 * read ConflictGameName when they run, so it must be set before either command executes.
 */
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    public class VMSyncSaveGamesConflictTip : BaseViewModel
    {
        # region Properties

        /// <summary>
        /// Each property-name constant is passed to RaisePropertyChanged, so it must match its
        /// property's name exactly or bound views will not refresh.
        /// </summary>
        public const string IsSyncToCloudPropertyName = "IsSyncToCloud";
        /// <summary>
        /// Starts true, so proceeding without changing the choice sends the CloudToLocal direction.
        /// </summary>
        private bool _isSyncToCloud = true;
        public bool IsSyncToCloud
        {
            get
            {
                return _isSyncToCloud;
            }
            set
            {
                // Each setter notifies only when the value actually differs, so assigning the same
                // value again raises no PropertyChanged.
                if (_isSyncToCloud != value)
                {
                    _isSyncToCloud = value;
                    RaisePropertyChanged(IsSyncToCloudPropertyName);
                }
            }
        }

        public const string CloudGameSaveTimestampPropertyName = "CloudGameSaveTimestamp";
        /// <summary>
        /// Stays DateTime.MinValue until a caller assigns a timestamp; the same holds for the local
        /// timestamp below.
        /// </summary>
        private DateTime _cloudGameSaveTimestamp = DateTime.MinValue;
        public DateTime CloudGameSaveTimestamp
        {
            get
            {
                return _cloudGameSaveTimestamp;
            }
            set
            {
                if (_cloudGameSaveTimestamp != value)
                {
                    _cloudGameSaveTimestamp = value;
                    RaisePropertyChanged(CloudGameSaveTimestampPropertyName);
                }
            }
        }

        public const string LocalGameSaveTimestampPropertyName = "LocalGameSaveTimestamp";
        private DateTime _localGameSaveTimestamp = DateTime.MinValue;
        public DateTime LocalGameSaveTimestamp
        {
            get
            {
                return _localGameSaveTimestamp;
            }
            set
            {
                if (_localGameSaveTimestamp != value)
                {
                    _localGameSaveTimestamp = value;
                    RaisePropertyChanged(LocalGameSaveTimestampPropertyName);
                }
            }
        }

        public const string ConflictGameNamePropertyName = "ConflictGameName";
        private string _conflictGameName = string.Empty;
        public string ConflictGameName
        {
            get
            {
                return _conflictGameName;
            }
            set
            {
                if (_conflictGameName != value)
                {
                    _conflictGameName = value;
                    RaisePropertyChanged(ConflictGameNamePropertyName);
                }
            }
        }

        public const string CurrentCloudTypePropertyName = "CurrentCloudType";
        /// <summary>
        /// Neither command in this class reads this value.
        /// </summary>
        private GameSaveCloudKind _currentCloudType;
        public GameSaveCloudKind CurrentCloudType
        {
            get
            {
                return _currentCloudType;
            }
            set
            {
                if (_currentCloudType == value)
                {
                    return;
                }

                _currentCloudType = value;
                RaisePropertyChanged(CurrentCloudTypePropertyName);
            }
        }

        #endregion
        #region Events

        public event EventHandler<SyncGameSaveConflictEventArgs> ProcessSyncConflict;

        #endregion
        #region Methods

        private void OnProcessSyncConflict(SyncGameSaveConflictEventArgs args)
        {
            // The delegate is copied to a local first, so if the last handler unsubscribes between
            // the null check and the call, the invocation still has a non-null delegate.
            EventHandler<SyncGameSaveConflictEventArgs> handler = this.ProcessSyncConflict;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private RelayCommand _proceedSyncGameSaveCommand;
        public ICommand ProceedSyncGameSaveCommand
        {
            get
            {
                // The command is built on first read and then cached, so every binding receives
                // the same instance.
                return _proceedSyncGameSaveCommand ?? (_proceedSyncGameSaveCommand = new RelayCommand(() =>
                {
                    // Reads the backing field: true yields CloudToLocal and false yields
                    // LocalToCloud. The second argument is false in both cases, unlike the cancel
                    // command.
                    if (this._isSyncToCloud)
                    {
                        OnProcessSyncConflict(new SyncGameSaveConflictEventArgs(ConflictGameName, false, SyncGameSaveDirection.CloudToLocal));
                    }
                    else
                    {
                        OnProcessSyncConflict(new SyncGameSaveConflictEventArgs(ConflictGameName, false, SyncGameSaveDirection.LocalToCloud));
                    }
                }));
            }
        }

        private RelayCommand _cancelSyncGameSaveCommand;
        public ICommand CancelSyncGameSaveCommand
        {
            get
            {
                return _cancelSyncGameSaveCommand ?? (_cancelSyncGameSaveCommand = new RelayCommand(() =>
                {
                    // Cancel passes true as the second argument and null as the direction, so
                    // handlers must cope with a missing direction.
                    OnProcessSyncConflict(new SyncGameSaveConflictEventArgs(ConflictGameName, true, null));
                }));
            }
        }
        #endregion
    }
}
