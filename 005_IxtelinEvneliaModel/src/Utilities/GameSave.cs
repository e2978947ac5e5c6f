/*
 * Holds one game's save-sync state as a bindable object. Each property setter stores its value and
 * raises a change notification. Several setters also raise SyncStateDisplay, because that
 * read-only value is computed from the save paths, SyncState, SyncedSavesTime and the conflict
 * direction. Entering the Syncing state stamps a start time, and each UploadedBytes assignment
 * recomputes the remaining-time estimate from that time and TotalBytes. Clone copies the members
 * into a fresh instance in an order that keeps the timing fields intact. CurrentSyncGame bundles a
 * GameSave with the sync type, time detail and temporary directory of one sync, and Reset empties
 * it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Ixtelin.WPF.Library;

using System.Windows.Media.Imaging;
using System.Windows.Controls;

using Ixtelin.Evnelia.Model.Core;

#endregion

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// Most setters compare before assigning, so assigning an equal value again raises no
    /// notification; UploadedBytes and GameSavesPath notify on every assignment.
    /// </summary>
    public class GameSave : ObservableObject, ICloneable
    {
        #region properties
        // 玩家是否选中游戏
        public const string IsSelectedPropertyName = "IsSelected";
        private bool _isSelected = false;
        public bool IsSelected
        {
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(IsSelectedPropertyName);
                }
            }
            get
            {
                return _isSelected;
            }
        }



        // 游戏名，不含完整路径
        public const string GameNamePropertyName = "GameName";
        private string _gameName = string.Empty;
        public string GameName
        {
            get
            {
                return _gameName;
            }
            set
            {
                if (_gameName != value)
                {
                    _gameName = value;
                    RaisePropertyChanged(GameNamePropertyName);
                }
            }
        }

        // 游戏显示名外部API Change
        public const string DisplayGameNamePropertyName = "DisplayGameName";
        private string _displayGameName = string.Empty;
        public string DisplayGameName
        {
            get
            {
                return _displayGameName;
                }
            set
            {
                if(_displayGameName!=value)
                    {
                        _displayGameName = value;
                        RaisePropertyChanged(DisplayGameNamePropertyName);
                    }
            }
        }

        // 游戏图标
        public const string GameIconPropertyName = "GameIcon";
        /// <summary>
        /// Compared by reference, so assigning a different BitmapSource object with the same pixels
        /// still raises a notification.
        /// </summary>
        private BitmapSource _gameIcon;
        public BitmapSource GameIcon
        {
            set
            {
                if (_gameIcon != value)
                {
                    _gameIcon = value;
                    RaisePropertyChanged(GameIconPropertyName);
                }
            }
            get
            {
                return _gameIcon;
            }
        }

        // 此次云存档的时间
        public const string SyncedSavesTimePropertyName = "SyncedSavesTime";
        /// <summary>
        /// Null means no cloud sync time is known; together with SyncState it decides whether
        /// SyncStateDisplay reports Synced, so the setter raises that display change as well.
        /// </summary>
        private DateTime? _syncedSavesTime = null;
        public DateTime? SyncedSavesTime
        {
            set
            {
                if (_syncedSavesTime != value)
                {
                    _syncedSavesTime = value;
                    RaisePropertyChanged(SyncedSavesTimePropertyName);
                    RaisePropertyChanged(SyncStateDisplayPropertyName);
                }
            }
            get
            {
                return _syncedSavesTime;
            }
        }

        // 游戏存档目录中文件最近被修改的时间（UTC格式）
        public const string FileLastModifyTimePropertyName = "FileLastModifyTimeUTC";
        private DateTime? _fileLastModifyTimeUTC = null;
        public DateTime? FileLastModifyTimeUTC
        {
            set
            {
                if (_fileLastModifyTimeUTC != value)
                {
                    _fileLastModifyTimeUTC = value;
                    RaisePropertyChanged(FileLastModifyTimePropertyName);
                }
            }
            get
            {
                return _fileLastModifyTimeUTC;
            }
        }

        public const string UploadedBytesPropertyName = "UploadedBytes";
        private long _uploadedBytes;
        /// <summary>
        /// Each assignment, even of an unchanged value, raises the change and then recomputes
        /// SyncStillNeedTime from the bytes sent so far.
        /// </summary>
        public long UploadedBytes
        {
            get
            {
                return _uploadedBytes;
            }
            set
            {
                _uploadedBytes = value;
                RaisePropertyChanged(UploadedBytesPropertyName);
                RefreshSyncStillNeedTime();
            }
        }

        public const string TotalBytesPropertyName = "TotalBytes";
        /// <summary>
        /// Starts at -1 as an unknown total; RefreshSyncStillNeedTime needs a positive total, so
        /// until this is set the estimate stays zero.
        /// </summary>
        private long _totalBytes = -1;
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



        /// <summary>
        /// 云存档状态
        /// </summary>
        public const string SyncStatePropertyName = "SyncState";
        private GameSaveSyncState _syncState = GameSaveSyncState.EndSync;
        /// <summary>
        /// Local time at which SyncState last became Syncing, or null in any other state;
        /// RefreshSyncStillNeedTime measures elapsed time from it.
        /// </summary>
        private DateTime? _startSyncTime = null;
        public GameSaveSyncState SyncState
        {
            set
            {
                if (_syncState != value)
                {
                    _syncState = value;
                    RaisePropertyChanged(SyncStatePropertyName);
                    RaisePropertyChanged(SyncStateDisplayPropertyName);
                    // The start time is stamped only on the transition into Syncing, and any
                    // change away from Syncing clears it; because the guard above skips equal
                    // values, assigning Syncing twice keeps the first start time.
                    if (_syncState == GameSaveSyncState.Syncing)
                    {
                        _startSyncTime = DateTime.Now;
                    }
                    else
                    {
                        _startSyncTime = null;
                    }
                }
            }
            get
            {
                return _syncState;
            }
        }


        /// <summary>
        /// 云存档状态显示
        /// </summary>
        public const string SyncStateDisplayPropertyName = "SyncStateDisplay";
        public GameSaveSyncStateDislpay SyncStateDisplay
        {
            get
            {
                // Checks run in priority order. A null or empty path list gives LocationNotFound
                // whatever the sync state. Detecting or Syncing gives Syncing, and EndSync with a
                // known SyncedSavesTime gives Synced. Otherwise a Cancel conflict direction gives
                // SyncConflic, and everything else gives NoSync. For example, EndSync with no
                // SyncedSavesTime and direction Cancel yields SyncConflic.
                if ( GameSavesPath == null || !GameSavesPath.Any() )
                {
                    return GameSaveSyncStateDislpay.LocationNotFound;
                }
                else if (
                    SyncState == GameSaveSyncState.Detecting
                    || SyncState == GameSaveSyncState.Syncing
                    )
                {
                    return GameSaveSyncStateDislpay.Syncing;
                }
                else if(SyncState == GameSaveSyncState.EndSync && SyncedSavesTime != null)
                {
                    return GameSaveSyncStateDislpay.Synced;
                }
                else if(SyncDirectionWhenConfic == SyncGameSaveDirection.Cancel)
                {
                    return GameSaveSyncStateDislpay.SyncConflic;
                }
                else
                {
                    return GameSaveSyncStateDislpay.NoSync;
                }
            }
        }

        /// <summary>
        /// 通知SyncStatedisplay更新
        /// </summary>
        public void RaiseSyncStateDisplayPropertyChange()
        {
            RaisePropertyChanged(SyncStateDisplayPropertyName);
        }

        public const string SyncStillNeedTimePropertyName = "SyncStillNeedTime";
        private TimeSpan _syncStillNeedTime = new TimeSpan(0);
        public TimeSpan SyncStillNeedTime
        {
            get
            {
                return _syncStillNeedTime;
            }
            set
            {
                if (_syncStillNeedTime != value)
                {
                    _syncStillNeedTime = value;
                    RaisePropertyChanged(SyncStillNeedTimePropertyName);
                }
            }
        }

        /// <summary>
        /// Estimates remaining time as elapsed time per uploaded byte times the bytes still left.
        /// For example, a sync started 10 seconds ago with 2 of 10 MB sent gives 10 / 2 × 8 = 40
        /// seconds. The estimate is zero when no start time is recorded, when the total is unknown
        /// or not positive, when nothing is uploaded yet, or when more bytes are reported than the
        /// total.
        /// </summary>
        public void RefreshSyncStillNeedTime()
        {
            TimeSpan remainTime = new TimeSpan(0);
            //根据当前同步速度计算大概还需要多长的时间
            if (_startSyncTime.HasValue && TotalBytes > 0 && UploadedBytes > 0
                && TotalBytes >= UploadedBytes)
            {
                // The tick count is converted to double before dividing so the per-byte rate keeps
                // its fraction; integer division would round small rates down to zero.
                long remainTicks = (long)((double)(DateTime.Now - _startSyncTime.Value).Ticks /
                                   UploadedBytes * (TotalBytes - UploadedBytes));
                remainTime = new TimeSpan(remainTicks);
            }
            SyncStillNeedTime = remainTime;
        }



        /// <summary>
        /// 游戏信息
        /// </summary>
        public Game Game
        {
            get;
            // Private setter: only the constructor taking a Game and Clone assign it, and Clone
            // shares the same Game reference.
            private set;
        }


        public IEnumerable<GameSavePathInfo> GameSavesPath
        {
            get
            {
                return _gameSavePath;
            }
            set
            {
                // Assigned without an equality check; it raises SyncStateDisplay because a null or
                // empty path list turns that into LocationNotFound.
                _gameSavePath = value;
                RaisePropertyChanged(SyncStateDisplayPropertyName);
                RaisePropertyChanged("GameSavesPath");
            }
        }

        public IEnumerable<GameSaveRegInfo> GameRegistyPath
        {
            get
            {
                return _gameRegistyPath;
            }
            set
            {
                // Unlike GameSavesPath, this setter raises no change notification.
                _gameRegistyPath = value;
            }
        }


        public ManageGameAnsyType ManageGameType { get; set; } = ManageGameAnsyType.ManageGame_None;


        public AnsyPriorityLevel PriorityLevel { get; set; } = AnsyPriorityLevel.AnsyLevel_Normal;
           

        private IEnumerable<GameSavePathInfo> _gameSavePath = null;
        private IEnumerable<GameSaveRegInfo> _gameRegistyPath = null;


        #endregion properties
              
        #region 云存档云端的信息

        public DateTime? KelBindTime { get; set; } = null;

        /// <summary>
        /// 存档对应的转换器名字，比如saves for '12-14 八月 2015
        /// </summary>
        public string ConverterName
        {
            get { return _converterName; }
            set { _converterName = value; }
        }
        public string _converterName;

        public SyncGameSaveDirection? SyncDirectionWhenConfic
        {
            get
            {
                return _syncDirectionWhenConfic;
            }
            set
            {
                // A change raises SyncStateDisplay because a Cancel direction can make it report
                // SyncConflic.
                if(_syncDirectionWhenConfic != value)
                {
                    _syncDirectionWhenConfic = value;
                    RaisePropertyChanged(SyncStateDisplayPropertyName);
                }
            }
        }
        private SyncGameSaveDirection? _syncDirectionWhenConfic = null;

        #endregion 云存档云端的信息

        #region Game runner post

        /// <summary>
        /// 存档所属的游戏组分类
        /// </summary>
        public GameGroupType GroupType { get; set; } = GameGroupType.Normal;

        /// <summary>
        /// 最近玩游戏的时间，用于排序
        /// </summary>
        public DateTime RecentlyPlayedTime
        {
            get
            {
                return _recentlyPlayedTime;
            }
            set
            {
                _recentlyPlayedTime = value;
            }
        }
        private DateTime _recentlyPlayedTime = DateTime.MinValue;

        /// <summary>
        /// 云端是否为全新的存档
        /// </summary>
        public bool IsSyncedRecent { get; set; } = false;

        public bool IsNotEnoughSpace { get; set; } = false;

        /// <summary>
        /// 冲突文件时间
        /// </summary>
        public DateTime ConflicLocalTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// 冲突file时间
        /// </summary>
        public DateTime ConflicCloudTime { get; set; } = DateTime.MinValue;

        #endregion

        public GameSave()
        {
        }

        public GameSave(Game game)
        {
            Game = game;
        }

        #region cloned

        /// <summary>
        /// The path lists are copied into new lists, but their GameSavePathInfo and GameSaveRegInfo
        /// items, the Game and the GameIcon are shared with the source. Initializers run in the
        /// written order through the setters. SyncState resets _startSyncTime, so _startSyncTime is
        /// copied after it. UploadedBytes then recomputes SyncStillNeedTime from the copied start
        /// time and totals, and SyncStillNeedTime is copied last so the source's value wins.
        /// </summary>
        public Object Clone()
        {
            // 使用对象初始化器新建一个实例
            GameSave gameSave = new GameSave()
            {
                ConverterName = this.ConverterName,
                GameSavesPath = (this.GameSavesPath != null) ? new List<GameSavePathInfo>(this.GameSavesPath) : null,
                GameName = this.GameName,
                IsSelected = this.IsSelected,
                FileLastModifyTimeUTC = this.FileLastModifyTimeUTC,
                Game = this.Game,
                GameIcon = this.GameIcon,
                GameRegistyPath = (this.GameRegistyPath != null) ? new List<GameSaveRegInfo>(this.GameRegistyPath) : null,
                GroupType = this.GroupType,
                IsSyncedRecent = this.IsSyncedRecent,
                KelBindTime = this.KelBindTime,
                ManageGameType = this.ManageGameType,
                PriorityLevel = this.PriorityLevel,
                RecentlyPlayedTime = this.RecentlyPlayedTime,
                SyncDirectionWhenConfic = this.SyncDirectionWhenConfic,
                SyncedSavesTime = this.SyncedSavesTime,
                DisplayGameName = this.DisplayGameName,
                IsNotEnoughSpace = this.IsNotEnoughSpace,
                ConflicLocalTime = this.ConflicLocalTime,
                ConflicCloudTime = this.ConflicCloudTime,
                SyncState = this.SyncState,
                _startSyncTime = this._startSyncTime,
                TotalBytes = this.TotalBytes,
                UploadedBytes = this.UploadedBytes,
                SyncStillNeedTime = this.SyncStillNeedTime
            };
            return gameSave;
        }

        #endregion

    }

    /// <summary>
    /// Groups the GameSave being synced with its sync type, time detail and temporary directory;
    /// Reset returns all four to null or ManageGame_None so the holder can be reused.
    /// </summary>
    public class CurrentSyncGame
    {
        public GameSave game { set; get; }

        public ManageGameAnsyType syncType { set; get; }

        public GameTimeDetail timeDetail { set; get; }

        public string tempDirectory { set; get; }

        public void Reset()
        {
            game = null;
            syncType = ManageGameAnsyType.ManageGame_None;
            timeDetail = null;
            tempDirectory = null;
        }
    }
}
