/*
 * Moves per-game save archives from one third-party cloud to another and exposes the progress to a
 * WPF view. InitSourceCloudAsync reads the source account and its list of game folders, and
 * LoginSaveCloudAsync logs in to the target cloud and measures its space. Both write into the same
 * count and space properties, and whichever finishes second picks the next MigrateStep from them.
 * BeginMigrateAsync then copies each game folder through a local directory, comparing the MD5 in
 * each game's XML record to skip folders already present on the target. The hide, finish, cancel
 * and close commands clean up the copied data, raise Closed and close the modal window.
 */
using Ixtelin.CloudDrive.InterfaceDefine;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameStore;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.SNS;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using IxtelinCortex.GoogleAnalytics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    /// <summary>
    /// Holds the shared state: the list of game entries, the two cloud services, and the bound
    /// properties for counts, sizes, free space and the current step. Clearn puts the counts and
    /// space values back to -1. Both the source and target setup paths read -1 as "not known yet".
    /// </summary>
    public class VMSaveGamesMigrate : BaseViewModel
    {
        #region Member
        /// <summary>
        /// One entry per item found in the source cloud's base directory. InitMigrateData counts
        /// and sizes only the entries with IsDire set. SetGameMigrate sets the IsMigrate flags as
        /// BeginMigrateAsync handles each entry.
        /// </summary>
        private List<MigrateGameData> _MigrateGame = new List<MigrateGameData>();
        /// <summary>
        /// Set only by a full cancel, from CancelMigrateAsync or DeleteAllGameSave.
        /// BeginMigrateAsync reads it whenever a transfer reports OperationCancel. False means only
        /// the current game was cancelled, as DeleteGameSave does, so the loop moves on. True means
        /// the whole loop returns.
        /// </summary>
        private bool _isCancelMigrate = false;
        /// <summary>
        /// True while no target login is running. LoginSaveCloudAsync clears it at the start of a
        /// login.
        /// </summary>
        private bool _isTargetCloudLoginFInish = true;
        private bool _isCancelMigrateFinish = true;
        /// <summary>
        /// Name of the entry BeginMigrateAsync is working on, or null after a finished upload and
        /// after the loop. DeleteGameSave compares it with its argument to decide whether the
        /// running transfers must be cancelled first.
        /// </summary>
        private string _currentMigrateGameCoverName = null;
        /// <summary>
        /// Progress base in doubled bytes. Each game's size is added once after its download and
        /// once after its upload, and OnSyncProgressChanged halves the sum before showing it.
        /// </summary>
        private long _asyncGameSize;
        #region property
        /// <summary>
        /// Service for the cloud the saves are read from. InitSourceCloudAsync, BeginMigrateAsync,
        /// DeleteGameSave and DeleteAllGameSave dereference it, so it must be set before they run.
        /// </summary>
        public GameSaveThirdPartyCloudService CurrentThirdPartyCloudService
        {
            get;
            set;
        }
        /// <summary>
        /// Service for the cloud the saves are written to. LoginSaveCloudAsync replaces it when it
        /// is missing, of another kind, or no longer logged in.
        /// </summary>
        public GameSaveThirdPartyCloudService TargetThirdPartyCloudService
        {
            get;
            set;
        }
        public VMSaveGames SaveGameVM
        {
            get;
            set;
        }
        /// <summary>
        /// When this is true at the end of BeginMigrateAsync, the dialog is shown again and the
        /// flag is cleared.
        /// </summary>
        public bool IsHide
        {
            get;
            set;
        }
        #endregion

        #region bool variable
        //读取指定platform的迁移游戏列表是否完成
        private bool isGameSavesChecked = false;
        #endregion

        #endregion
        #region ViewModel Properties

        /// <summary>
        /// The <see cref="SourceCloudKind" /> property's name.
        /// </summary>
        public const string SourceCloudKindPropertyName = "SourceCloudKind";

        private GameSaveCloudKind _sourceCloudKind = default(GameSaveCloudKind);

        /// <summary>
        /// Sets and gets the SourceCloudKind property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public GameSaveCloudKind SourceCloudKind
        {
            get
            {
                return _sourceCloudKind;
            }
            set
            {
                if (_sourceCloudKind != value)
                {
                    _sourceCloudKind = value;
                    RaisePropertyChanged(SourceCloudKindPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="TargetCloudKind" /> property's name.
        /// </summary>
        public const string TargetCloudKindPropertyName = "TargetCloudKind";

        private GameSaveCloudKind _targetCloudKind = default(GameSaveCloudKind);

        /// <summary>
        /// Sets and gets the TargetCloudKind property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public GameSaveCloudKind TargetCloudKind
        {
            get
            {
                return _targetCloudKind;
            }
            set
            {
                if (_targetCloudKind != value)
                {
                    _targetCloudKind = value;
                    RaisePropertyChanged(TargetCloudKindPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="MigrateStep" /> property's name.
        /// </summary>
        public const string MigrateStepPropertyName = "MigrateStep";

        private SaveGamesMigrateStep _migrateStep = default(SaveGamesMigrateStep);

        /// <summary>
        /// Sets and gets the MigrateStep property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public SaveGamesMigrateStep MigrateStep
        {
            get
            {
                return _migrateStep;
            }
            set
            {
                if (_migrateStep != value)
                {
                    _migrateStep = value;
                    RaisePropertyChanged(MigrateStepPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="TotalGamesCount" /> property's name.
        /// </summary>
        public const string TotalGamesCountPropertyName = "TotalGamesCount";

        private int _totalGamesCount = default(int);

        /// <summary>
        /// Sets and gets the TotalGamesCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int TotalGamesCount
        {
            get
            {
                return _totalGamesCount;
            }
            set
            {
                if (_totalGamesCount != value)
                {
                    _totalGamesCount = value;
                    RaisePropertyChanged(TotalGamesCountPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="TotalSavesSize" /> property's name.
        /// </summary>
        public const string TotalSavesSizePropertyName = "TotalSavesSize";

        private long _totalSavesSize = default(long);

        /// <summary>
        /// Sets and gets the TotalSavesSize property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long TotalSavesSize
        {
            get
            {
                return _totalSavesSize;
            }
            set
            {
                if (_totalSavesSize != value)
                {
                    _totalSavesSize = value;
                    RaisePropertyChanged(TotalSavesSizePropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="MigratedGamesCount" /> property's name.
        /// </summary>
        public const string MigratedGamesCountPropertyName = "MigratedGamesCount";

        private int _migratedGamesCount = default(int);

        /// <summary>
        /// Sets and gets the MigratedGamesCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int MigratedGamesCount
        {
            get
            {
                return _migratedGamesCount;
            }
            set
            {
                if (_migratedGamesCount != value)
                {
                    _migratedGamesCount = value;
                    RaisePropertyChanged(MigratedGamesCountPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="MigratedSavesSize" /> property's name.
        /// </summary>
        public const string MigratedSavesSizePropertyName = "MigratedSavesSize";

        private long _migratedSavesSize = default(long);

        /// <summary>
        /// Sets and gets the MigratedSavesSize property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long MigratedSavesSize
        {
            get
            {
                return _migratedSavesSize;
            }
            set
            {
                if (_migratedSavesSize != value)
                {
                    _migratedSavesSize = value;
                    RaisePropertyChanged(MigratedSavesSizePropertyName);
                    // TargetCloudTotalUsedSpace is derived from this value, so its change is
                    // announced here as well.
                    RaisePropertyChanged(TargetCloudTotalUsedSpacePropertyName);
                }
            }
        }
        /// <summary>
        /// The <see cref="SourceCloudUsedSpace" /> property's name.
        /// </summary>
        public const string SourceCloudUsedSpacePropertyName = "SourceCloudUsedSpace";

        private long _sourceCloudUsedSpace = default(long);

        /// <summary>
        /// Sets and gets the SourceCloudUsedSpace property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long SourceCloudUsedSpace
        {
            get
            {
                return _sourceCloudUsedSpace;
            }
            set
            {
                if (_sourceCloudUsedSpace != value)
                {
                    _sourceCloudUsedSpace = value;
                    RaisePropertyChanged(SourceCloudUsedSpacePropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="SourceCloudTotalSpace" /> property's name.
        /// </summary>
        public const string SourceCloudTotalSpacePropertyName = "SourceCloudTotalSpace";

        private long _sourceCloudTotalSpace = default(long);

        /// <summary>
        /// Sets and gets the SourceCloudTotalSpace property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long SourceCloudTotalSpace
        {
            get
            {
                return _sourceCloudTotalSpace;
            }
            set
            {
                if (_sourceCloudTotalSpace != value)
                {
                    _sourceCloudTotalSpace = value;
                    RaisePropertyChanged(SourceCloudTotalSpacePropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="TargetCloudUsedSpace" /> property's name.
        /// </summary>
        public const string TargetCloudUsedSpacePropertyName = "TargetCloudUsedSpace";

        private long _targetCloudUsedSpace = default(long);

        /// <summary>
        /// Sets and gets the TargetCloudUsedSpace property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long TargetCloudUsedSpace
        {
            get
            {
                return _targetCloudUsedSpace;
            }
            set
            {
                if (_targetCloudUsedSpace != value)
                {
                    _targetCloudUsedSpace = value;
                    RaisePropertyChanged(TargetCloudUsedSpacePropertyName);
                    // TargetCloudTotalUsedSpace also depends on the target's own used space, so
                    // both names are raised.
                    RaisePropertyChanged(TargetCloudTotalUsedSpacePropertyName);
                }
            }
        }

        public const string TargetCloudTotalUsedSpacePropertyName = "TargetCloudTotalUsedSpace";
        /// <summary>
        /// 已使用空间=已迁移空间+目标云自身已使用空间 
        /// 因为已迁移时，目标云服务器的已使用空间还未实时更新
        /// </summary>
        public long TargetCloudTotalUsedSpace
        {
            // Example: the target reports 500 used and 200 has been migrated in this session, so
            // 700 is shown.
            get { return TargetCloudUsedSpace + MigratedSavesSize; }
        }
        /// <summary>
        /// The <see cref="TargetCloudTotalSpace" /> property's name.
        /// </summary>
        public const string TargetCloudTotalSpacePropertyName = "TargetCloudTotalSpace";

        private long _targetCloudTotalSpace = default(long);

        /// <summary>
        /// Sets and gets the TargetCloudTotalSpace property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long TargetCloudTotalSpace
        {
            get
            {
                return _targetCloudTotalSpace;
            }
            set
            {
                if (_targetCloudTotalSpace != value)
                {
                    _targetCloudTotalSpace = value;
                    RaisePropertyChanged(TargetCloudTotalSpacePropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="MigrateProgressValue" /> property's name.
        /// </summary>
        public const string MigrateProgressValuePropertyName = "MigrateProgressValue";

        private long _migrateProgressValue = default(long);

        /// <summary>
        /// Sets and gets the MigrateProgressValue property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long MigrateProgressValue
        {
            get
            {
                return _migrateProgressValue;
            }
            set
            {
                if (_migrateProgressValue != value)
                {
                    _migrateProgressValue = value;
                    RaisePropertyChanged(MigrateProgressValuePropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="IsTargetCloudLoginFInish" /> property's name.
        /// </summary>
        public const string IsTargetCloudLoginFInishPropertyName = "IsTargetCloudLoginFInish";
        /// <summary>
        /// Defaults to true, meaning idle. The view can bind to it to show a busy state while
        /// LoginSaveCloudAsync logs in.
        /// </summary>
        public bool IsTargetCloudLoginFInish
        {
            get
            {
                return _isTargetCloudLoginFInish;
            }
            set
            {
                if (_isTargetCloudLoginFInish != value)
                {
                    _isTargetCloudLoginFInish = value;
                    RaisePropertyChanged(IsTargetCloudLoginFInishPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="IsSourceCloudInitFinish" /> property's name.
        /// </summary>
        public const string IsSourceCloudInitFinishPropertyName = "IsSourceCloudInitFinish";

        /// <summary>
        /// Set to true while InitSourceCloudAsync queries the source account, or while
        /// LoginSaveCloudAsync reads target account info. It goes back to false once a step has
        /// been chosen or the work ends.
        /// </summary>
        private bool _isSourceCloudInitFinish = false;

        /// <summary>
        /// Sets and gets the IsSourceCloudInitFinish property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsSourceCloudInitFinish
        {
            get
            {
                return _isSourceCloudInitFinish;
            }
            set
            {
                if (_isSourceCloudInitFinish != value)
                {
                    _isSourceCloudInitFinish = value;
                    RaisePropertyChanged(IsSourceCloudInitFinishPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="IsTargetCloudInitFailed" /> property's name.
        /// </summary>
        public const string IsTargetCloudInitFailedPropertyName = "IsTargetCloudInitFailed";

        private bool _isTargetCloudInitFailed = false;
        /// <summary>
        /// 目标云云存储空间失败（不是未登录状态）
        /// </summary>
        public bool IsTargetCloudInitFailed
        {
            get
            {
                return _isTargetCloudInitFailed;
            }
            set
            {
                if (_isTargetCloudInitFailed != value)
                {
                    _isTargetCloudInitFailed = value;
                    RaisePropertyChanged(IsTargetCloudInitFailedPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="IsCancelMigrateFinish" /> property's name.
        /// </summary>
        public const string IsCancelMigrateFinishPropertyName = "IsCancelMigrateFinish";       

        /// <summary>
        /// Set to false at the start of CancelMigrateAsync and back to true after its cleanup, so
        /// the view can show that cancelling is in progress.
        /// </summary>
        public bool IsCancelMigrateFinish
        {
            get
            {
                return _isCancelMigrateFinish;
            }
            set
            {
                if (_isCancelMigrateFinish != value)
                {
                    _isCancelMigrateFinish = value;
                    RaisePropertyChanged(IsCancelMigrateFinishPropertyName);
                }
            }
        }

        #endregion
        /// <summary>
        /// Raised by hide, finish, cancel and close, each with its matching MigrateNotifyState, so
        /// the owner of the dialog can react.
        /// </summary>
        public event EventHandler<GameSaveMigrateNotifyMessage> Closed;
        /// <summary>
        /// The delegate is copied to a local first, so a handler removed on another thread between
        /// the null check and the call cannot lead to a call on null.
        /// </summary>
        private void OnClosed(GameSaveMigrateNotifyMessage args)
        {
            var handler = Closed;
            if (handler != null)
                handler(this, args);
        }



        #region Command

        /// <summary>
        /// Gets the LoginSaveCloudCommand.
        /// </summary>
        private RelayCommand _loginSaveCloudCommand;
        /// <summary>
        /// Enabled only once the source game list has been read (isGameSavesChecked), and refreshed
        /// through RaiseMigrateCanExecuteChange. The task from LoginSaveCloudAsync is not awaited,
        /// so the command returns at once.
        /// </summary>
        public ICommand LoginSaveCloudCommand
        {
            get
            {
                return _loginSaveCloudCommand ?? (_loginSaveCloudCommand = new RelayCommand(
                    () =>
                    {
                        LoginSaveCloudAsync();
                    }, () => isGameSavesChecked));

            }
        }
        /// <summary>
        /// Logs in to the target cloud if needed and reads its space. If the source list is already
        /// known, it then chooses between Finish, SpaceNotEnough and SpaceEnough.
        /// </summary>
        public async Task LoginSaveCloudAsync()
        {
            //标记目标云平台正在登录中
            IsTargetCloudLoginFInish = false;
            IsTargetCloudInitFailed = false;
            //目标云平台初始化
            if (TargetThirdPartyCloudService == null || TargetThirdPartyCloudService.CloudKind != TargetCloudKind||!TargetThirdPartyCloudService.IsLogin())
            {
                TargetThirdPartyCloudService = new GameSaveThirdPartyCloudService(TargetCloudKind);

                await TargetThirdPartyCloudService.LoginAsync(true);
            }

            // Checked again because the login can end without a session.
            if (TargetThirdPartyCloudService.IsLogin())
            {
                //标记原云平台正在初始化中
                IsSourceCloudInitFinish = true;

                var accountInfo = await TargetThirdPartyCloudService.GetAccountInfoAsync();

                // A failed account query sets IsTargetCloudInitFailed and the
                // GetTargetAcountInfoFailed step. This is kept apart from the not-logged-in case
                // handled at the bottom.
                if (accountInfo.CustomErrorCode == CustomErrorCodeEnum.OK)
                {
                    //计算目标云平台空间大小
                    TargetCloudTotalSpace = accountInfo.TotalSpace;
                    //计算目标云平台已用空间大小
                    TargetCloudUsedSpace = accountInfo.UsedSpace; 

                    // TotalSavesSize is still -1 (Clearn's value) until InitSourceCloudAsync has
                    // summed the list. In that case no step is chosen here; the source setup
                    // chooses it when it finishes, using the space values stored above.
                    if (TotalSavesSize != -1)
                    {
                        //检查云平台同步空间是否足够
                        if (TotalGamesCount == 0)
                        {

                            // No game directories means nothing to copy, so the dialog goes
                            // straight to Finish.
                            MigrateStep = SaveGamesMigrateStep.Finish;
                        }
                        else if (TargetCloudTotalSpace - TargetCloudUsedSpace < TotalSavesSize)
                        {
                            // Free space is total minus used. With total 1000, used 700 and saves
                            // of 400, the free 300 is less than 400, giving SpaceNotEnough. With
                            // saves of 300 the result is SpaceEnough.
                            MigrateStep = SaveGamesMigrateStep.SpaceNotEnough;
                        }
                        else
                        {
                            MigrateStep = SaveGamesMigrateStep.SpaceEnough;
                        }
                        //标记源云平台初始化完成
                        IsSourceCloudInitFinish = false;                        
                    }                    
                }
                else
                {
                    //标记目标云平台Space不正常
                    IsTargetCloudInitFailed = true;
                    //标记原云平台未初始化完成
                    IsSourceCloudInitFinish = false;                    
                    MigrateStep = SaveGamesMigrateStep.GetTargetAcountInfoFailed;
                }
            }
            else
            {
                //目标云平台服务没有初始化完毕
                IsTargetCloudLoginFInish = true;
            }
        }


        /// <summary>
        /// Gets the BeginMigrateCommand.
        /// </summary>
        private RelayCommand _beginMigrateCommand;
        /// <summary>
        /// Uses the same gate as LoginSaveCloudCommand; the migration task is started without being
        /// awaited.
        /// </summary>
        public ICommand BeginMigrateCommand
        {
            get
            {
                return _beginMigrateCommand ?? (_beginMigrateCommand = new RelayCommand(
                    () =>
                    {
                        BeginMigrateAsync();
                    }, () => isGameSavesChecked));
            }
        }
        /// <summary>
        /// Copies the entries one at a time. For each game it downloads the source XML record and
        /// the target's, each into its own local folder. It skips the game when the source has no
        /// record or the MD5s match. Otherwise it deletes the target folder, downloads the source
        /// zip next to the XML, and uploads that whole local folder. Per-game failures only set
        /// migrateFailed, while a cancel either skips the game or ends the run.
        /// </summary>
        public async Task BeginMigrateAsync()
        {
            MigrateStep = SaveGamesMigrateStep.Migrate;
            GameSaveSyncState state = GameSaveSyncState.StopCheckTargetCloudSpace;
            // Tells other listeners to stop checking target cloud space while the copy runs.
            // CanCheckTargetCloudSpace is sent again after the loop.
            MessengerInstance.Send<NotificationMessage<GameSaveSyncState>>(new NotificationMessage<GameSaveSyncState>(state));
            if (_MigrateGame.Count == 0)
            {
                return;
            }
            _asyncGameSize = 0;
            MigrateProgressValue = 0;
            _isCancelMigrate = false;
            // The loop runs over a copy, so changes to the list during the awaits cannot break the
            // enumeration.
            var games = _MigrateGame.ToArray();
            bool migrateFailed = false;
            foreach (var game in games)
            {
                // Counts and migrated size are recomputed before each game, so the view updates
                // and progress restarts from the entries already marked. The doubling puts the
                // base into the doubled units: 100 bytes migrated gives a base of 200.
                InitMigrateData();
                _asyncGameSize = MigratedSavesSize * 2;
                _currentMigrateGameCoverName = game.GameName;
                GameSaveSyncInfo sourceInfo = null;

                // Local folder for this game. The source XML and later the zip both land here, and
                // the folder is uploaded as a whole.
                var xmlDir = ConstantResource.GameSaveMigrateDirectory + game.GameName + @"/";

                var xmlPath = CurrentThirdPartyCloudService.GetCloudBaseDirectory() + game.GameName + @"/" + game.GameName + @".xml";

                var syncDownResult = await CurrentThirdPartyCloudService.DownloadFileAsync(xmlPath, xmlDir);
                if (syncDownResult.CustomErrorCode == CustomErrorCodeEnum.OK)
                {
                    //反序列化
                    sourceInfo = XmlHelper.DeserializeFromFile<GameSaveSyncInfo>(xmlDir + game.GameName + @".xml");
                   

                }
                else if (syncDownResult.CustomErrorCode == CustomErrorCodeEnum.OperationCancel)
                {
                    // The same cancel handling follows every transfer. If only this game was
                    // cancelled, the loop moves on. After a full cancel it returns at once,
                    // skipping the final recount, the cleanup, the Finish step and the
                    // CanCheckTargetCloudSpace message.
                    if (_isCancelMigrate == false)
                    {
                        continue;
                    }
                    return;
                }
                else if (game.IsDire)
                {
                    // A failed XML download for a directory entry keeps the source app directory
                    // from being deleted at the end. sourceInfo stays null, so the entry is marked
                    // and skipped below.
                    migrateFailed = true;
                }

                GameSaveSyncInfo targetInfo = null;
                //替换目标云文件夹名字 {GameName}_target
                var xmlTargetDir = ConstantResource.GameSaveMigrateDirectory + game.GameName + @"_target/";
                var xmlTargetPath = TargetThirdPartyCloudService.GetCloudBaseDirectory() + game.GameName + @"/" + game.GameName + @".xml";

                // The target's record goes into its own _target folder, so it cannot overwrite the
                // source XML waiting in the folder that gets uploaded.
                var targetDownResult = await TargetThirdPartyCloudService.DownloadFileAsync(xmlTargetPath, xmlTargetDir);
                if (targetDownResult.CustomErrorCode == CustomErrorCodeEnum.OK)
                {
                    //反序列化
                    targetInfo = XmlHelper.DeserializeFromFile<GameSaveSyncInfo>(xmlTargetDir + game.GameName + @".xml");
                }
                else if (targetDownResult.CustomErrorCode == CustomErrorCodeEnum.OperationCancel)
                {
                    if (_isCancelMigrate == false)
                    {
                        continue;
                    }
                    return;
                }
                //如果源服务器对应目标不存在存档则跳过
                if (sourceInfo == null)
                {
                    // With no source record there is nothing to copy. The entry is still marked
                    // migrated, so it counts toward MigratedGamesCount.
                    SetGameMigrate(game.GameName);
                    continue;
                }
                //如果对应目标服务器存在存档则对比MD5
                if (targetInfo != null)
                {
                    // Equal MD5s mean the target already holds this archive. Different ones lead
                    // to deleting the target game folder before the new upload.
                    if (targetInfo.FileMD5 == sourceInfo.FileMD5)
                    {
                        //目标服务器和源服务器一致则跳过
                        SetGameMigrate(game.GameName);
                        continue;
                    }
                    else
                    {
                        //不一致则先删除目标服务器对应游戏存档
                        await TargetThirdPartyCloudService.DeleteFileAsync(TargetThirdPartyCloudService.GetCloudBaseDirectory() + game.GameName);
                    }
                }               

                //从原服务下载对应文件以及xml(sourceInfo!=null&&targetInfo==null)||(targetInfo!=null&&sourceInfo.FileMD5!=targetInfo.FileMD5)
                var syncDir = CurrentThirdPartyCloudService.GetCloudBaseDirectory() + game.GameName;
                var syncPath = syncDir +@"/"+ game.GameName + @".zip";
                // The progress callback is attached only for this download and detached right
                // after. The upload then attaches it to the target service.
                CurrentThirdPartyCloudService.SetHttpSendProgress(OnSyncProgressChanged);

                var downloadSourceResult = await CurrentThirdPartyCloudService.DownloadFileAsync(syncPath, xmlDir);
                CurrentThirdPartyCloudService.RemoveHttpSendProgress(OnSyncProgressChanged);
                if (downloadSourceResult.CustomErrorCode == CustomErrorCodeEnum.OK)
                {
                    // Example: with a base of 200 and a game of 50, the base is 250 after the
                    // download and 300 after the upload. That equals (100 + 50) × 2, which the
                    // next InitMigrateData reproduces once the entry is marked.
                    _asyncGameSize += game.GameSize;
                    //上传到目标服务器
                    TargetThirdPartyCloudService.SetHttpSendProgress(OnSyncProgressChanged);
                    // Uploads the whole local game folder, holding the XML and the zip, under the
                    // game name in the target's base directory.
                    var uploadTargetResult = await TargetThirdPartyCloudService.UploadDirectoryAsync(TargetThirdPartyCloudService.GetCloudBaseDirectory() + game.GameName, xmlDir);
                    TargetThirdPartyCloudService.RemoveHttpSendProgress(OnSyncProgressChanged);
                    if (uploadTargetResult.CustomErrorCode == CustomErrorCodeEnum.OK)
                    {
                        // Both local folders for the game are removed only after a successful
                        // upload.
                        await GameSaveDirectoryService.DeleteDirectoryAsync(xmlDir);
                        await GameSaveDirectoryService.DeleteDirectoryAsync(xmlTargetDir);

                        SetGameMigrate(game.GameName);
                        _asyncGameSize += game.GameSize;
                    }
                    else if (uploadTargetResult.CustomErrorCode == CustomErrorCodeEnum.OperationCancel)
                    {
                        if (_isCancelMigrate == false)
                        {
                            continue;
                        }
                        return;
                    }
                    else
                    {
                        // On an upload failure the local folders stay in place until the root is
                        // deleted after the loop.
                        migrateFailed = true;
                    }
                    _currentMigrateGameCoverName = null;
                }
                else if (downloadSourceResult.CustomErrorCode == CustomErrorCodeEnum.OperationCancel)
                {
                    if (_isCancelMigrate == false)
                    {
                        continue;
                    }
                    return;
                }
                else
                {
                    migrateFailed = true;
                }
                //变量清零
                sourceInfo = null;
                targetInfo = null;
            }
            // The final recount shows the totals after the last game.
            InitMigrateData();
            _currentMigrateGameCoverName = null;
            //迁移完成后删除云服务上缓存文件夹
            if (!migrateFailed)
            {
                // The source cloud's app directory is deleted only when no game failed. The local
                // root folder is removed either way.
                await CurrentThirdPartyCloudService.DeleteFileAsync(CurrentThirdPartyCloudService.GetCloudAppDirectory());
            }
            await GameSaveDirectoryService.DeleteDirectoryAsync(ConstantResource.GameSaveMigrateDirectory);
            //设置迁移状态
            MigrateStep = SaveGamesMigrateStep.Finish;
            state = GameSaveSyncState.CanCheckTargetCloudSpace;
            MessengerInstance.Send<NotificationMessage<GameSaveSyncState>>(new NotificationMessage<GameSaveSyncState>(state));
            //迁移完成时，如果是隐藏状态则弹出提示窗口
            if (IsHide)
            {
                IsHide = false;
                // Shows the dialog again so the result is visible after it was hidden during the
                // copy.
                ViewModelLocator.MainWindowVM.ShowModalWindow(this, true);
            }
        }

        /// <summary>
        /// Shows (bytes of the current transfer + _asyncGameSize) / 2 as progress, and only ever
        /// raises the value. Example: a base of 200 with 30 bytes sent gives 115; a later callback
        /// whose sum halves to 110 leaves 115 in place.
        /// </summary>
        private void OnSyncProgressChanged(object sender, Ixtelin.CloudDrive.InterfaceDefine.HttpSendProgressEventArgs e)
        {
            var val =  e.TransferredBytes + _asyncGameSize;
            if (MigrateProgressValue < val / 2)
            {
                MigrateProgressValue = val / 2;
            }
        }

        /// <summary>
        /// Gets the OpenMigratePageCommand.
        /// </summary>
        private RelayCommand _openMigratePageCommand;
        public ICommand OpenMigratePageCommand
        {
            get
            {
                return _openMigratePageCommand ?? (_openMigratePageCommand = new RelayCommand(
                    () =>
                    {
                        OpenMigratePageAsync();
                    }));

            }
        }
        /// <summary>
        /// Opens a web page matching the target cloud's kind through Process.Start. Other kinds
        /// open nothing. TargetThirdPartyCloudService must be set before this runs.
        /// </summary>
        public async Task OpenMigratePageAsync()
        {
            string url = string.Empty;
            switch (TargetThirdPartyCloudService.CloudKind)
            {
                case GameSaveCloudKind.Dropbox:
                    url = "https://www.dropbox.com/";
                    break;
                case GameSaveCloudKind.GoogleDrive:
                    url = "https://drive.google.com";
                    break;
                case GameSaveCloudKind.OneDrive:
                    url = "https://www.microsoft.com";
                    break;
                default:
                    break;
            }
            if (!string.IsNullOrEmpty(url))
            {
                Process.Start(url);
            }
        }

        /// <summary>
        /// Gets the RecaculateTargetCloudSpaceCommand.
        /// </summary>
        private RelayCommand _recaculateTargetCloudSpaceCommand;
        public ICommand RecaculateTargetCloudSpaceCommand
        {
            get
            {
                return _recaculateTargetCloudSpaceCommand ?? (_recaculateTargetCloudSpaceCommand = new RelayCommand(
                    () =>
                    {
                        RecaculateTargetCloudSpaceAsync();
                    }));
            }
        }
        /// <summary>
        /// Re-reads the target account's space, for example after room has been freed there. It
        /// then chooses SpaceNotEnough or SpaceEnough with the same subtraction as
        /// LoginSaveCloudAsync. A failed query changes nothing. This path checks neither
        /// TotalGamesCount nor the -1 value.
        /// </summary>
        public async Task RecaculateTargetCloudSpaceAsync()
        {
            var accountInfo = await TargetThirdPartyCloudService.GetAccountInfoAsync();

            if (accountInfo.CustomErrorCode == CustomErrorCodeEnum.OK)
            {
                //计算目标云平台空间大小
                TargetCloudTotalSpace = accountInfo.TotalSpace;
                //计算目标云平台已用空间大小
                TargetCloudUsedSpace = accountInfo.UsedSpace;

                //检查云平台同步空间是否足够
                if (TargetCloudTotalSpace - TargetCloudUsedSpace < TotalSavesSize)
                {
                    MigrateStep = SaveGamesMigrateStep.SpaceNotEnough;
                }
                else
                {
                    MigrateStep = SaveGamesMigrateStep.SpaceEnough;
                }

            }
        }

        /// <summary>
        /// Gets the HideMigrateCommand.
        /// </summary>
        private RelayCommand _hideMigrateCommand;
        public ICommand HideMigrateCommand
        {
            get
            {
                return _hideMigrateCommand ?? (_hideMigrateCommand = new RelayCommand(
                    () =>
                    {
                        HideMigrateAsync();
                    }));
            }
        }
        /// <summary>
        /// Only tells the owner the dialog was hidden and closes the window. Nothing is cancelled,
        /// so a running BeginMigrateAsync keeps going.
        /// </summary>
        public async void HideMigrateAsync()
        {
            OnClosed(new GameSaveMigrateNotifyMessage(MigrateNotifyState.hide));
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "Gamesave migrate:  HideMigrateAsync finish ");
        }

        /// <summary>
        /// Gets the FinishMigrateCommand.
        /// </summary>
        private RelayCommand _finishMigrateCommand;
        public ICommand FinishMigrateCommand
        {
            get
            {
                return _finishMigrateCommand ?? (_finishMigrateCommand = new RelayCommand(
                    () =>
                    {
                        FinishMigrateAsync();
                    }));
            }
        }
        /// <summary>
        /// Reports success to the owner and closes the window; no cloud or local data is touched
        /// here.
        /// </summary>
        public async void FinishMigrateAsync()
        {
            OnClosed(new GameSaveMigrateNotifyMessage(MigrateNotifyState.success));
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "Gamesave migrate:  FinishMigrateAsync finish ");
        }
        #endregion

        /// <summary>
        /// Gets the CancelMigrateCommand.
        /// </summary>
        private RelayCommand _cancelMigrateCommand;
        public ICommand CancelMigrateCommand
        {
            get
            {
                return _cancelMigrateCommand ?? (_cancelMigrateCommand = new RelayCommand(
                    () =>
                    {
                        CancelMigrateAsync();
                    }));
            }
        }
        /// <summary>
        /// Full cancel. Both services' transfers are cancelled and the target's app directory and
        /// the local root folder are removed. Only then is the owner told and the window closed.
        /// </summary>
        public async Task CancelMigrateAsync()
        {
            IsCancelMigrateFinish = false;
            // Set before the cancels, so a copy loop woken by the OperationCancel result returns
            // instead of moving to the next game.
            _isCancelMigrate = true;
            if (CurrentThirdPartyCloudService != null)
            {
                await CurrentThirdPartyCloudService.CancelAsync();                
            }
            if (TargetThirdPartyCloudService != null)
            {

                await TargetThirdPartyCloudService.CancelAsync();
                await TargetThirdPartyCloudService.DeleteFileAsync(TargetThirdPartyCloudService.GetCloudAppDirectory());
            }
            await GameSaveDirectoryService.DeleteDirectoryAsync(ConstantResource.GameSaveMigrateDirectory);
            OnClosed(new GameSaveMigrateNotifyMessage(MigrateNotifyState.cancel));
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "Gamesave migrate:  CancelMigrateAsync finish ");
            IsCancelMigrateFinish = true;
        }

        #region CloseMigrateCommand


        //关闭按钮
        private RelayCommand _closeMigrateCommand;
        public ICommand CloseMigrateCommand
        {
            get
            {
                return _closeMigrateCommand ?? (_closeMigrateCommand = new RelayCommand(
                    () =>
                    {
                        CloseMigrateAsync();
                    }));

            }
        }
        /// <summary>
        /// Close button. It always removes the target's app directory and the local root folder.
        /// Running transfers are cancelled only in the Login and SpaceEnough steps, and those
        /// CancelAsync calls are not awaited.
        /// </summary>
        public async void CloseMigrateAsync()
        {
            //迁移取消则关闭窗口
            if (TargetThirdPartyCloudService != null)
            {

                await TargetThirdPartyCloudService.DeleteFileAsync(TargetThirdPartyCloudService.GetCloudAppDirectory());
            }

            await GameSaveDirectoryService.DeleteDirectoryAsync(ConstantResource.GameSaveMigrateDirectory);
           
            if (MigrateStep == SaveGamesMigrateStep.Login || MigrateStep == SaveGamesMigrateStep.SpaceEnough)
            {
                //取消逻辑
                if (CurrentThirdPartyCloudService != null)
                {
                    CurrentThirdPartyCloudService.CancelAsync();
                }
                if (TargetThirdPartyCloudService != null)
                {

                    TargetThirdPartyCloudService.CancelAsync();
                }
            }
            OnClosed(new GameSaveMigrateNotifyMessage(MigrateNotifyState.cancel));
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "Gamesave migrate:  CloseMigrateAsync finish ");

        }
        #endregion

        #region public method

        //原云平台初始化
        public async void InitSourceCloudAsync()
        {
            // Runs only while the dialog is on the Login step. Each child of the source base
            // directory becomes an entry for the copy.
            if (MigrateStep == SaveGamesMigrateStep.Login)
            {
                IsSourceCloudInitFinish = true;
                try
                {
                    var accountInfo = await CurrentThirdPartyCloudService.GetAccountInfoAsync();
                    if (accountInfo.CustomErrorCode == CustomErrorCodeEnum.OK)
                    {
                        //计算原云平台已用空间大小
                        SourceCloudUsedSpace = accountInfo.UsedSpace;
                        //计算原云平台空间大小
                        SourceCloudTotalSpace = accountInfo.TotalSpace;


                        //游戏存档列表整理
                        var xmlList = await CurrentThirdPartyCloudService.GetChildMetaFilesInfoAsync(CurrentThirdPartyCloudService.GetCloudBaseDirectory());
                        //获得信息成功，注意MetaFilesInfoResult错误码类型
                        if (xmlList.CustomErrorCode == CustomErrorCodeEnum.OK || xmlList.CustomErrorCode == CustomErrorCodeEnum.ErrorDirectory)
                        {
                            //初始化迁移游戏列表
                            _MigrateGame.Clear();
                            // ErrorDirectory is accepted as well as OK, so the list is rebuilt
                            // from whatever MetaFileInfos holds. Every item starts unmigrated,
                            // with its name, size and directory flag.
                            foreach (var item in xmlList.MetaFileInfos)
                            {
                                _MigrateGame.Add(new MigrateGameData(item.FileName, item.FileSize, false, item.IsDir));
                            }
                            //重新计算迁移游戏个数等信息
                            //根据空间是否充足跳转不同的迁移界面
                            InitMigrateData();
                            //游戏存档列表读取完成
                            isGameSavesChecked = true;

                            //defult==-1
                            if (TargetCloudTotalSpace != -1)
                            {
                                //检查云平台同步空间是否足够
                                if (TotalGamesCount == 0)
                                {

                                    // Mirrors LoginSaveCloudAsync. When target space is already
                                    // known (not Clearn's -1), this path chooses the step;
                                    // otherwise the target login chooses it when it completes.
                                    MigrateStep = SaveGamesMigrateStep.Finish;
                                }
                                else if (TargetCloudTotalSpace - TargetCloudUsedSpace < TotalSavesSize)
                                {
                                    MigrateStep = SaveGamesMigrateStep.SpaceNotEnough;
                                }
                                else
                                {
                                    MigrateStep = SaveGamesMigrateStep.SpaceEnough;
                                }
                                IsSourceCloudInitFinish = false;
                            }
                        }
                    }
                }
                catch
                {
                }
                // Reached on every outcome, including a swallowed exception, so the busy flag
                // clears and both commands re-check isGameSavesChecked.
                IsSourceCloudInitFinish = false;
                RaiseMigrateCanExecuteChange();                
            }
        }

        //计算迁移游戏个数
        public void InitMigrateData()
        {
            // Example: A is a directory of 100 and migrated, B a directory of 50 and not, and C a
            // plain file of 10. The result is MigratedGamesCount 1, MigratedSavesSize 100,
            // TotalGamesCount 2 and TotalSavesSize 150.
            int gameCount = 0;
            long migratedSavesSize = 0;
            long totalSavesSize = 0;
            foreach (var game in _MigrateGame.ToArray())
            {
                if (game.IsDire)
                {
                    if (game.IsMigrate)
                    {
                        gameCount = gameCount + 1;
                        migratedSavesSize = migratedSavesSize + game.GameSize;
                    }
                    totalSavesSize = totalSavesSize + game.GameSize;
                }
            }
            MigratedSavesSize = migratedSavesSize;
            MigratedGamesCount = gameCount;            
            TotalGamesCount = _MigrateGame.Count(g => g.IsDire);
            TotalSavesSize = totalSavesSize;   
            // Resets the progress base to the migrated bytes; BeginMigrateAsync doubles it before
            // each game.
            _asyncGameSize = migratedSavesSize;

        }

        /// <summary>
        /// Removes one game's folder from both clouds. If that game is the one being copied, both
        /// services are cancelled first without setting _isCancelMigrate, so BeginMigrateAsync
        /// moves on to the next game. Exceptions are caught and logged.
        /// </summary>
        public async Task DeleteGameSave(string gameCoverName)
        {
            try
            {
                //取消正在执行此游戏封面相关的任务
                if (!string.IsNullOrEmpty(_currentMigrateGameCoverName) && _currentMigrateGameCoverName == gameCoverName)
                {
                    await CurrentThirdPartyCloudService.CancelAsync();                   
                    await TargetThirdPartyCloudService.CancelAsync();
                }

                //原云平台删除对应游戏存档
                await CurrentThirdPartyCloudService.DeleteFileAsync(CurrentThirdPartyCloudService.GetCloudBaseDirectory() + gameCoverName);
                //目标云平台删除对应游戏存档
                await TargetThirdPartyCloudService.DeleteFileAsync(TargetThirdPartyCloudService.GetCloudBaseDirectory() + gameCoverName);
            }
            catch
            {
                UtilityHelper.PrintLog(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[GameSaves] DeleteGameSave|Exception: 删除文件失败");
            }
        }

        //删除所有云上游戏存档
        public async Task DeleteAllGameSave()
        {
            // Set first, so a running copy loop returns when its transfer reports the cancel. The
            // app directories of both clouds are then deleted.
            _isCancelMigrate = true;
            //取消正在执行此游戏封面相关的任务
            await CurrentThirdPartyCloudService.CancelAsync();
            await TargetThirdPartyCloudService.CancelAsync();
            //原云平台删除对应游戏存档
            await CurrentThirdPartyCloudService.DeleteFileAsync(CurrentThirdPartyCloudService.GetCloudAppDirectory());
            //目标云平台删除对应游戏存档
            await TargetThirdPartyCloudService.DeleteFileAsync(TargetThirdPartyCloudService.GetCloudAppDirectory());
        }

        /// <summary>
        /// Resets the view model for reuse. It drops both services and the parent reference and
        /// returns the busy flags to idle. Counts and space are set to -1, which the setup paths
        /// treat as not yet known.
        /// </summary>
        public void Clearn()
        {
            CurrentThirdPartyCloudService = null;
            TargetThirdPartyCloudService = null;
            SaveGameVM = null;
            IsSourceCloudInitFinish = false;
            IsTargetCloudLoginFInish = true;
            IsCancelMigrateFinish = true;
            IsHide = false;
            isGameSavesChecked = false;
            _MigrateGame.Clear();
            MigratedSavesSize = 0;
            MigratedGamesCount = 0;
            TotalGamesCount = -1;
            TotalSavesSize = -1;
            SourceCloudUsedSpace = -1;
            SourceCloudTotalSpace = -1;
            TargetCloudUsedSpace = -1;
            TargetCloudTotalSpace = -1;
            ClearMigrateGame();
        }

        #endregion

        #region Private
        /// <summary>
        /// Marks every entry with this name, since the loop runs to the end. A null or empty name
        /// changes nothing.
        /// </summary>
        private void SetGameMigrate(String gameName)
        {
            if (!string.IsNullOrEmpty(gameName))
            {
                for (int i = 0; i < _MigrateGame.Count; i++)
                {
                    if (_MigrateGame[i].GameName == gameName)
                    {
                        _MigrateGame[i].IsMigrate = true;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the flag of the first entry with this name, or false when no entry matches or
        /// the name is null or empty.
        /// </summary>
        private bool IsGameMigrate(String gameName)
        {
            if (!string.IsNullOrEmpty(gameName))
            {
                for (int i = 0; i < _MigrateGame.Count; i++)
                {
                    if (_MigrateGame[i].GameName == gameName)
                    {
                        return _MigrateGame[i].IsMigrate;
                    }
                }
            }
            return false;
        }

        //清空迁移游戏列表
        private void ClearMigrateGame()
        {
            _MigrateGame.Clear();
        }

        /// <summary>
        /// Makes WPF re-query the can-execute state of the login and begin-migrate commands, which
        /// depends on isGameSavesChecked. Each command is null-checked because it is only built the
        /// first time its property is read.
        /// </summary>
        private void RaiseMigrateCanExecuteChange()
        {
            _loginSaveCloudCommand?.RaiseCanExecuteChanged();
            _beginMigrateCommand?.RaiseCanExecuteChanged();
        }
        #endregion



    }
}
