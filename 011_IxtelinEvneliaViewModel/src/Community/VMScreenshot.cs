/*
 * Backs a screenshot page: it edits the screenshot settings, lists the image files under the
 * screenshot folder, and lets the user filter that list by subfolder name. Each setting setter
 * stores the value, passes it to the FPS service where one applies, and saves the shared user
 * config object. InitScreenshots fills the list: it starts a background LoadImage task and a
 * FileSystemWatcher whose Created, Deleted and Renamed handlers post list and filter changes
 * through DispatcherHelper. ImageOperateLock is shared by the loader, the watcher handlers and
 * DeleteScreenshot. Cleanup stops the loader and watcher, then sends the settings to the detect
 * module if they differ from the snapshot taken at construction.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.Community;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

#pragma warning disable 1591

namespace Ixtelin.Evnelia.ViewModel.Community
{
    public class VMScreenshot : SlideBaseViewModel
    {
        /// <summary>
        /// Clone of the user config taken once in InitUserConfig; CompareConfig diffs the current
        /// setting fields against it.
        /// </summary>
        Model.System.UserConfig oldUserConfig;
        /// <summary>
        /// Shared config instance read from DataRepository; setters write into it before each save.
        /// </summary>
        private Model.System.UserConfig _userConfig;
        private VMGameBox _gameBoxVM;
        private FileSystemWatcher _fsWatcher;
        private Task _loadImageTask;
        /// <summary>
        /// Held by the loader task, the watcher handlers and DeleteScreenshot around their list
        /// work or while they post it.
        /// </summary>
        private readonly object ImageOperateLock = new object();
        /// <summary>
        /// Replaced on every InitScreenshots run; LoadImage keeps its own copy so a later
        /// replacement does not affect a run already in progress.
        /// </summary>
        CancellationTokenSource _cts;
        /// <summary>
        /// Set by Cleanup and cleared by InitScreenshots, so a reload still waiting on its start
        /// delay gives up once Cleanup has run.
        /// </summary>
        bool _hasDisposed;
        /// <summary>
        /// True while the picture viewer is open; CanViewScreenshot reads it to disable the view
        /// command.
        /// </summary>
        bool _isOpenedPictureViewer = false;
        #region Fields

        
        /// <summary>
        /// Obtained in InitlizeDCS and used by CompareConfig to send changed settings.
        /// </summary>
        IShareDetectModule detectModule;

        public const string EnableScreenshotPropertyName = "EnableScreenshot";
        private bool _enableScreenshot = false;

        public const string ScreenshotHotkeyPropertyName = "ScreenshotHotkey";
        private string _screenshotHotkey = string.Empty;

        public const string ScreenshotLocationPropertyName = "ScreenshotLocation";
        private string _screenshotLocation = string.Empty;

        public const string ScreenshotImageTypePropertyName = "ScreenshotImageType";
        private Model.System.ImageType _screenshotImageType = Model.System.ImageType.JPEG;

        public const string ScreenshotModePropertyName = "ScreenshotMode";
        private ScreenshotMode screenshotMode;

        public const string FilterIndexPropertyName = "FilterIndex";
        private int _filterIndex;

        public const string ShowFilterControlPropertyName = "ShowFilterControl";
        private bool _showFilterControl;


        public const string RecentSceenshotsViewSourcePropertyName = "RecentScreenshotsViewSource";
        private CollectionViewSource _recentScreenshotsViewSource;

        #endregion

        #region New Properties
        /// <summary>
        /// Each setter below acts only when the value changes: it raises the notification, copies
        /// the value into _userConfig and starts a save without awaiting it.
        /// </summary>
        public bool EnableScreenshot
        {
            get
            {
                return _enableScreenshot;
            }

            set
            {
                if (_enableScreenshot != value)
                {
                    _enableScreenshot = value;
                    RaisePropertyChanged(EnableScreenshotPropertyName);

                    _userConfig.EnableScreenshot = value;
                    ConfigService.SaveUserConfigAsync(_userConfig);
                }
            }
        }

        public string ScreenshotHotkey
        {
            get
            {
                return _screenshotHotkey;
            }

            set
            {
                if (_screenshotHotkey != value)
                {
                    _screenshotHotkey = value;
                    RaisePropertyChanged(ScreenshotHotkeyPropertyName);

                    _userConfig.ScreenshotHotkey = value;
                    ConfigService.SaveUserConfigAsync(_userConfig);
                }
            }
        }

        public string ScreenshotLocation
        {
            get
            {
                return _screenshotLocation;
            }

            set
            {
                if (_screenshotLocation != value)
                {
                    _screenshotLocation = value;
                    RaisePropertyChanged(ScreenshotLocationPropertyName);

                    // The FPS service receives the folder as well, so new screenshots are written
                    // there.
                    Component.FPSServiceEx.FPSService.Instance.SetScreenshotDirectory(value, true, true);

                    _userConfig.ScreenshotLocation = value;
                    ConfigService.SaveUserConfigAsync(_userConfig);
                }
            }
        }

        public ImageType ScreenshotImageType
        {
            get
            {
                return _screenshotImageType;
            }

            set
            {
                if (_screenshotImageType != value)
                {
                    _screenshotImageType = value;
                    RaisePropertyChanged(ScreenshotImageTypePropertyName);
                    Component.FPSServiceEx.FPSService.Instance.SetScreenshotImageType(value, true, true);

                    _userConfig.ScreenshotImageType = value;
                    ConfigService.SaveUserConfigAsync(_userConfig);
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanging before the store as well as PropertyChanged after it, then
        /// passes the mode to the FPS service and saves the config object.
        /// </summary>
        public ScreenshotMode ScreenshotMode
        {
            get
            {
                return screenshotMode;
            }
            set
            {
                if (screenshotMode == value) return;

                RaisePropertyChanging(ScreenshotModePropertyName);
                screenshotMode = value;
                RaisePropertyChanged(ScreenshotModePropertyName);
                Component.FPSServiceEx.FPSService.Instance.SetScreenshotMode(value, true, true);
                ConfigService.SaveUserConfigAsync(_userConfig);
            }
        }

        /// <summary>
        /// Index into ScreenshotFilters; 0 is the all-files entry added by InitScreenshots, and
        /// higher values select one subfolder name.
        /// </summary>
        public int FilterIndex
        {
            get
            {
                return _filterIndex;
            }

            set
            {
                if (_filterIndex != value)
                {
                    int oldValue = _filterIndex;
                    _filterIndex = value;
                    RaisePropertyChanged(FilterIndexPropertyName);

                    this.OnFilterIndexChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Detaching and reattaching the Filter handler makes the CollectionViewSource run the
        /// filter again, so the visible list follows the new index.
        /// </summary>
        protected void OnFilterIndexChanged(int oldIndex, int newIndex)
        {
            var ds = this.RecentScreenshotsViewSource;
            if (ds == null)
                return;

            ds.Filter -= this.sceenshotsViewSource_Filter;
            ds.Filter += this.sceenshotsViewSource_Filter;
        }

        /// <summary>
        /// Gives the filter text for the current index: null when there are no filters or the index
        /// is past the end, and the first entry when the index is -1.
        /// </summary>
        public string FilterCategory
        {
            get
            {
                if (ScreenshotFilters == null || ScreenshotFilters.Count == 0 || this.FilterIndex >= ScreenshotFilters.Count)
                    return null;

                if (this.FilterIndex == -1)
                    return ScreenshotFilters[0];

                return ScreenshotFilters[this.FilterIndex];
            }
        }

        public bool ShowFilterControl
        {
            get
            {
                return _showFilterControl;
            }

            set
            {
                if (_showFilterControl != value)
                {
                    _showFilterControl = value;
                    RaisePropertyChanged(ShowFilterControlPropertyName);
                }
            }
        }

        /// <summary>
        /// Screenshot items bound to the view through RecentScreenshotsViewSource; every change to
        /// them is made through DispatcherHelper or on the calling thread.
        /// </summary>
        public ObservableCollection<MediaFileInfo> RecentScreenshots { get; private set; }
        /// <summary>
        /// Entry 0 is the localized all-files label; later entries are subfolder names added as
        /// images or folders are found.
        /// </summary>
        public ObservableCollection<string> ScreenshotFilters { get; private set; }

        public CollectionViewSource RecentScreenshotsViewSource
        {
            get
            {
                return _recentScreenshotsViewSource;
            }

            private set
            {
                if (_recentScreenshotsViewSource == value)
                {
                    return;
                }

                _recentScreenshotsViewSource = value;
                this.RaisePropertyChanged(RecentSceenshotsViewSourcePropertyName);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates the collections and the sorted, filtered view, then reads the stored settings
        /// and starts the detect module setup without waiting for it.
        /// </summary>
        public VMScreenshot() : base()
        {
            this.Index = 0;

            //初始化过滤源
            this.RecentScreenshots = new ObservableCollection<MediaFileInfo>();
            this.RecentScreenshots.CollectionChanged += RecentScreenshots_CollectionChanged;

            this.ScreenshotFilters = new ObservableCollection<string>();

            CollectionViewSource viewSource = new CollectionViewSource
            {
                Source = this.RecentScreenshots,
            };

            // Newest screenshots come first; Category only orders items that share the same
            // CreationTime.
            viewSource.SortDescriptions.Add(new SortDescription("CreationTime", ListSortDirection.Descending));
            viewSource.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));

            viewSource.Filter += sceenshotsViewSource_Filter;
            this.RecentScreenshotsViewSource = viewSource;

            //初始化用户设置特性
            _userConfig = DataRepository.Default["UserConfig"] as Model.System.UserConfig;
            _gameBoxVM = DataRepository.Default["GameBoxVM"] as VMGameBox;

            // Must run after _userConfig is read, since it copies from that object.
            InitUserConfig();
            InitlizeDCS();
        }
        #endregion

        /// <summary>
        /// With index 0 or less the handler leaves e.Accepted unchanged, so every item stays
        /// visible. Example: filters ["All", "GameA", "GameB"] and FilterIndex 2 keep only items
        /// whose DirectoryName is "GameB".
        /// </summary>
        private void sceenshotsViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item == null || this.FilterIndex <= 0)
                return;

            if (string.Equals((e.Item as MediaFileInfo).DirectoryName, this.FilterCategory))
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }

        #region Binding Property

        /// <summary>
        /// 切换截图保存位置
        /// </summary>
        public ICommand ChangeSaveLocationCommand
        {
            get
            {
                return _changeSaveLocationCommand
                    ?? (_changeSaveLocationCommand = new RelayCommand(
                                          ChangeSaveLocation));
            }
        }

        /// <summary>
        /// 截图视图详细
        /// </summary>
        public ICommand ViewMediaFileDetailCommand
        {
            get
            {
                return _viewMediaFileDetailCommand
                    ?? (_viewMediaFileDetailCommand = new RelayCommand<MediaFileInfo>(
                                          (image) => ViewScreenshot(image), CanViewScreenshot));
            }
        }
        #endregion

        #region ChangeSaveLocation Property Implementace
        /// <summary>
        /// Created on first access to ChangeSaveLocationCommand.
        /// </summary>
        RelayCommand _changeSaveLocationCommand;

        /// <summary>
        /// Opens a folder dialog and only accepts the chosen folder if it differs from the current
        /// one, is not a drive root and passes CheckIsValidePath. An accepted folder is saved and
        /// the list is rebuilt from it.
        /// </summary>
        private void ChangeSaveLocation()
        {
            // An empty setting makes the dialog start at the default FPS screenshot folder.
            string curr = String.IsNullOrEmpty(ScreenshotLocation) ? ConstantResource.FpsScreanshotSavePath : ScreenshotLocation;
            FolderDialogResult result = FolderBrowserService.ShowFolderDialog(curr);

            if (result.IsValid)
            {
                if (ScreenshotLocation == result.SelectedPath)
                    return;
                else if (Directory.GetLogicalDrives().Any(flag => flag == result.SelectedPath))
                {
                    VMDialogWindow viewmodel = ViewModelLocator.DialogWindowVM;
                    viewmodel.Caption = UtilityHelper.GetStringResources("InformationTitle");
                    viewmodel.Content = UtilityHelper.GetStringResources("Community_SetSaveLocationSuggestTip");
                    viewmodel.ConfirmButtonContent = UtilityHelper.GetStringResources("OKTitle");
                    viewmodel.Show();
                    return;

                }
                else if (!CheckIsValidePath(result.SelectedPath))
                {
                    VMDialogWindow viewmodel = ViewModelLocator.DialogWindowVM;
                    viewmodel.Caption = UtilityHelper.GetStringResources("InformationTitle");
                    viewmodel.Content = UtilityHelper.GetStringResources("CommunityNavigation_RejectChangeLocationTip");
                    viewmodel.ConfirmButtonContent = UtilityHelper.GetStringResources("OKTitle");
                    viewmodel.Show();
                }
                else
                {
                    // The setter saves the folder and passes it to the FPS service before the old
                    // loader is stopped and the list is loaded again.
                    ScreenshotLocation = result.SelectedPath;
                    CleanScreenshotsLoaderResources();
                    InitScreenshots();
                }
            }
        }


        #endregion

        #region ViewMediaFileDetail Property Implementace

        RelayCommand<MediaFileInfo> _viewMediaFileDetailCommand;
        /// <summary>
        /// Blocks a second viewer from opening until the current one raises Closed.
        /// </summary>
        private bool CanViewScreenshot(MediaFileInfo image)
        {
            return !_isOpenedPictureViewer;
        }

        #endregion

        //删除截图
        public void DeleteScreenshot(MediaFileInfo image)
        {
            lock (ImageOperateLock)
            {
                try
                {
                    UtilityHelper.DeleteToRecycleBin(image.FullPath);
                }
                catch
                {
                    ShowTipDialog(UtilityHelper.GetStringResources("Screenshot_DeleteScreenshotFailedTip"));
                    return;
                }

                var dirPath = Path.GetDirectoryName(image.FullPath);
                RecentScreenshots.Remove(image);
                // The folder's filter entry is dropped once no listed screenshot remains in that
                // folder. If the watcher later reports the same deletion, its handler finds no
                // matching item and does nothing.
                if (!RecentScreenshots.Any(f => Path.GetDirectoryName(f.FullPath) == dirPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(dirPath);
                    ScreenshotFilters.Remove(dir.Name);
                }
            }
        }

        /// <summary>
        /// 查看截图详细
        /// </summary>
        /// <param name="image">媒体文件类型(图片、视频)</param>
        private void ViewScreenshot(MediaFileInfo image)
        {
            // A null image does not open the viewer and leaves the flag unchanged.
            if (image == null)
                return;
            _isOpenedPictureViewer = true;

            VMPictureViewer viewmodel = ViewModelLocator.PictureViewerVM;
            viewmodel.SelectedImage = image;
            viewmodel.Parent = this;
            if (RecentScreenshots != null)
            {
                // The viewer gets the same collection instance, not a copy, so changes made in
                // either place show in both.
                viewmodel.RecentScreenshots = RecentScreenshots;
            }

            viewmodel.Closed += (s, e) =>
            {
                _isOpenedPictureViewer = false;
            };

            // The callback passed here calls the viewer's OnClosed when the modal window closes.
            ViewModelLocator.MainWindowVM.ShowModalWindow(viewmodel, true, () => { viewmodel.OnClosed(); });
        }

        /// <summary>
        /// 初始化截图列表
        /// </summary>
        public async void InitScreenshots()
        {
            _hasDisposed = false;
            //延迟加载, 确保最近段时间里面的截图生成时间不早于应用程序初始化时间
            await Task.Delay(300);
            if (_hasDisposed)
                return;
            // Registered on every call, then removed in Cleanup.
            RegisterLanguageChangedMessage();
            CleanScreenshotsLoaderResources();
            ScreenshotFilters.Clear();
            RecentScreenshots.Clear();

            // If the folder is missing, the lists stay empty and no watcher or loader is started.
            if (!Directory.Exists(ScreenshotLocation))
                return;

            InitFileMonitor();
            // The all-files label must be first, because the filter treats index 0 as show all.
            ScreenshotFilters.Add(UtilityHelper.GetStringResources("Community_MediaFileFilter"));
            // Setting 0 reapplies the filter only if the index was different before.
            this.FilterIndex = 0;
            _cts = new CancellationTokenSource();
            _loadImageTask = new Task(LoadImage, _cts.Token);
            _loadImageTask.Start();
        }

        /// <summary>
        /// 回收资源
        /// </summary>
        public override void Cleanup()
        {
            _hasDisposed = true;
            this.MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this);

            if (_fsWatcher != null)
                _fsWatcher.Dispose();

            CleanScreenshotsLoaderResources();
            //DCS配置比较，修正
            CompareConfig();
        }

        /// <summary>
        /// Replaces any earlier watcher so only one watches the current folder. It watches every
        /// file name in all subfolders and reports created, deleted and renamed paths.
        /// </summary>
        private void InitFileMonitor()
        {
            if (_fsWatcher != null)
                _fsWatcher.Dispose();
            _fsWatcher = new FileSystemWatcher(ScreenshotLocation, "*.*");
            _fsWatcher.EnableRaisingEvents = true;
            _fsWatcher.IncludeSubdirectories = true;
            _fsWatcher.Created += _fsWatcher_Created;
            _fsWatcher.Deleted += _fsWatcher_Deleted;
            _fsWatcher.Renamed += _fsWatcher_Renamed;
        }

        /// <summary>
        /// Renamed images are matched by their old full path. A path with no extension is treated
        /// as a folder: its filter entry is replaced and items are moved to the new folder name.
        /// </summary>
        void _fsWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (SystemFileHelper.CheckFileIsImage(e.FullPath))
            {
                DispatcherHelper.InvokeAsync(() =>
                {
                    MediaFileInfo image = RecentScreenshots.FirstOrDefault(f => f.FullPath == e.OldFullPath);
                    if (image != null)
                    {
                        FileInfo fileInfo = new FileInfo(e.FullPath);
                        image.FullPath = fileInfo.FullName;
                        image.Name = fileInfo.Name;
                    }
                });
            }
            else if (string.IsNullOrEmpty(Path.GetExtension(e.FullPath)))
            {
                lock (ImageOperateLock)
                {
                    DirectoryInfo newDir = new DirectoryInfo(e.FullPath);
                    DirectoryInfo oldDir = new DirectoryInfo(e.OldFullPath);
                    DispatcherHelper.InvokeAsync(() =>
                    {
                        ScreenshotFilters.Remove(new DirectoryInfo(e.OldFullPath).Name);
                        // The new name is added at the end of the filters, so its position can
                        // differ from the old entry.
                        ScreenshotFilters.Add(newDir.Name);

                        foreach (var item in this.RecentScreenshots)
                        {
                            // Items are matched by folder name only, not by full folder path, and
                            // each FullPath is rebuilt from the new folder path and the file name.
                            if (item.DirectoryName == oldDir.Name)
                            {
                                item.DirectoryName = newDir.Name;
                                item.FullPath = string.Format("{0}\\{1}", newDir.FullName, item.Name);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// An image is removed along with its folder filter once the folder has no items left. A
        /// path with no extension is treated as a folder, and its filter and every item with that
        /// folder name are removed.
        /// </summary>
        void _fsWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (SystemFileHelper.CheckFileIsImage(e.FullPath))
            {
                lock (ImageOperateLock)
                {
                    DispatcherHelper.InvokeAsync(() =>
                    {
                        var f = RecentScreenshots.FirstOrDefault(item => item.FullPath == e.FullPath);
                        if (f != null && RecentScreenshots.Contains(f))
                        {
                            RecentScreenshots.Remove(f);
                            var dirPath = Path.GetDirectoryName(f.FullPath);
                            if (!RecentScreenshots.Any(childFile => Path.GetDirectoryName(childFile.FullPath) == dirPath))
                            {
                                DirectoryInfo dir = new DirectoryInfo(dirPath);
                                ScreenshotFilters.Remove(dir.Name);
                            }
                        }
                    });
                }
            }
            else if (string.IsNullOrEmpty(Path.GetExtension(e.FullPath)))
            {
                lock (ImageOperateLock)
                {
                    DispatcherHelper.InvokeAsync(() =>
                    {
                        DirectoryInfo dir = new DirectoryInfo(e.FullPath);

                        if (ScreenshotFilters.Contains(dir.Name))
                        {
                            ScreenshotFilters.Remove(dir.Name);
                        }

                        // Walks backward so removing an item does not shift the indexes still to
                        // be checked.
                        for (int i = RecentScreenshots.Count - 1; i >= 0; i--)
                        {
                            if (RecentScreenshots[i].DirectoryName == dir.Name)
                            {
                                RecentScreenshots.Remove(RecentScreenshots[i]);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Runs for every new path under the watched folder. Images are added one at a time; a new
        /// folder gets a filter entry and its images are read on a background task.
        /// </summary>
        async void _fsWatcher_Created(object sender, FileSystemEventArgs e)
        {
            await Task.Delay(300); //延时等待与截图的后写操作
            if (SystemFileHelper.CheckFileIsImage(e.FullPath))
            {
                var file = new FileInfo(e.FullPath);
                // Built before the lock is taken; CreationTime comes from the file system and
                // feeds the descending sort.
                ImageFileInfo image = new ImageFileInfo
                {
                    Name = file.Name,
                    DirectoryName = file.Directory.Name,
                    CreationTime = file.CreationTime,
                    FullPath = e.FullPath,
                    PreviewUriSource = e.FullPath
                };

                lock (ImageOperateLock)
                {
                    DispatcherHelper.InvokeAsync(() =>
                    {
                        // Skips a path already in the list, so an image is not added twice if two
                        // sources report it.
                        if (!RecentScreenshots.Any(f => f.FullPath == e.FullPath))
                        {
                            RecentScreenshots.Add(image);
                        }
                        if (!ScreenshotFilters.Contains(image.DirectoryName))
                        {
                            ScreenshotFilters.Add(image.DirectoryName);
                        }
                    });
                }
            }
            else if (string.IsNullOrEmpty(Path.GetExtension(e.FullPath)))
            {
                // A path with no extension is treated as a new folder, whose existing images are
                // added.
                var dir = new DirectoryInfo(e.FullPath);
                DispatcherHelper.InvokeAsync(() =>
                {
                    if (!ScreenshotFilters.Contains(dir.Name))
                    {
                        ScreenshotFilters.Add(dir.Name);
                    }
                });
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Reads the folder's images on a worker thread, then adds each one not
                        // already listed; any exception is logged and the rest of that folder is
                        // skipped.
                        var images = MediaFileService.GetImageFiles(e.FullPath, "*");

                        lock (ImageOperateLock)
                        {
                            foreach (var file in images)
                            {
                                DispatcherHelper.InvokeAsync(() =>
                                {
                                    if (!RecentScreenshots.Any(f => f.FullPath == file.FullPath))
                                    {
                                        RecentScreenshots.Add(file);
                                    }
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(string.Format("[VMScreenshot] [_fsWatcher_Created] load folder images failed.\r\n{0}", ex), null, true);
                    }
                });
            }
        }

        /// <summary>
        /// Runs on the task started by InitScreenshots and holds ImageOperateLock for the whole
        /// walk, so watcher events arriving meanwhile wait until the walk ends. Each accepted file
        /// is posted separately to the dispatcher.
        /// </summary>
        private void LoadImage()
        {
            var cts = _cts;
            lock (ImageOperateLock)
            {
                try
                {
                    // Reads the folder from _userConfig, which the ScreenshotLocation setter keeps
                    // equal to the property.
                    if (string.IsNullOrEmpty(_userConfig.ScreenshotLocation))
                        return;
                    foreach (var file in MediaFileService.GetImageFiles(_userConfig.ScreenshotLocation, "*"))
                    {
                        if (SystemFileHelper.CheckFileIsImage(file.FullPath))
                        {
                            // Cancellation is checked once per image; on cancel this run disposes
                            // its own token source and stops without posting more items.
                            if (cts.Token.IsCancellationRequested)
                            {
                                cts.Dispose();
                                return;
                            }
                            DispatcherHelper.InvokeAsync(() =>
                            {
                                if (!ScreenshotFilters.Contains(file.DirectoryName))
                                    ScreenshotFilters.Add(file.DirectoryName);
                                RecentScreenshots.Add(file);
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the walk is logged, and items posted before it stay in
                    // the list.
                    UtilityHelper.PrintLog(string.Format("[VMScreenshot] [LoadImage] failed.\r\n{0}", ex), null, true);
                }
            }
        }

        /// <summary>
        /// Cancels the loader only while its task is unfinished, then empties the list. Called
        /// before each reload and from Cleanup.
        /// </summary>
        private void CleanScreenshotsLoaderResources()
        {
            if (_loadImageTask != null && !_loadImageTask.IsCompleted)
            {
                _cts.Cancel();
            }
            RecentScreenshots.Clear();
        }

        /// <summary>
        /// Copies the stored values into the backing fields directly, so no change is raised,
        /// nothing is saved and the FPS service is not called. The clone then records the starting
        /// state for CompareConfig.
        /// </summary>
        private void InitUserConfig()
        {
            _enableScreenshot = _userConfig.EnableScreenshot;
            _screenshotHotkey = _userConfig.ScreenshotHotkey;
            _screenshotLocation = _userConfig.ScreenshotLocation;
            _screenshotImageType = _userConfig.ScreenshotImageType;

            oldUserConfig = _userConfig.Clone();
        }

        /// <summary>
        /// async void, started from the constructor. Sends the current settings to the detect
        /// module only once, tracked by the IsScreenshotSettingInitialized flag in the DCS config.
        /// Any exception is logged and not rethrown.
        /// </summary>
        private async void InitlizeDCS()
        {
            try
            {
                detectModule = DCSService.GetDetectModule<IShareDetectModule>();

                var config = await DCSConfig.GetConfigAsync();
                if (!config.IsScreenshotSettingInitialized)
                {
                    detectModule.InitScreenshotSetting(_enableScreenshot, _screenshotHotkey, _screenshotLocation, Transfer(_screenshotImageType));
                    config.IsScreenshotSettingInitialized = true;
                    await DCSConfig.UpdateConfigAsync(config);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMScreenshot] [InitlizeDCS] failed.\r\n{0}", ex), null, true);
            }
        }

        /// <summary>
        /// Sends the settings to the detect module when any of the four fields differs from the
        /// construction-time snapshot. The snapshot is not refreshed after sending, and
        /// ScreenshotMode is not compared.
        /// </summary>
        private void CompareConfig()
        {
            if (oldUserConfig.EnableScreenshot != _enableScreenshot ||
                oldUserConfig.ScreenshotHotkey != _screenshotHotkey ||
                oldUserConfig.ScreenshotLocation != _screenshotLocation ||
                oldUserConfig.ScreenshotImageType != _screenshotImageType)
            {
                detectModule.ChangeScreenshotSetting(_enableScreenshot, _screenshotHotkey, _screenshotLocation, Transfer(_screenshotImageType));
            }
        }

        /// <summary>
        /// Maps the config image type to the detect module's file type; any value other than BMP,
        /// JPEG or PNG becomes PNG.
        /// </summary>
        private ScreenshotFileTypes Transfer(ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.BMP:
                    return ScreenshotFileTypes.BMP;
                case ImageType.JPEG:
                    return ScreenshotFileTypes.JPEG;
                case ImageType.PNG:
                    return ScreenshotFileTypes.PNG;
                default:
                    return ScreenshotFileTypes.PNG;
            }
        }

        /// <summary>
        /// Shows an information dialog with the given text; unlike the dialogs in
        /// ChangeSaveLocation, it does not set the confirm button text.
        /// </summary>
        private void ShowTipDialog(string content)
        {
            VMDialogWindow viewmodel = ViewModelLocator.DialogWindowVM;
            viewmodel.Caption = UtilityHelper.GetStringResources("InformationTitle");
            viewmodel.Content = content;
            viewmodel.Show();
        }

        /// <summary>
        /// Returns null for an empty key or one ending in "+". "Ctrl+F12" gives ("Ctrl", "F12") and
        /// "F12" gives (null, "F12"); only the first two '+' segments are used.
        /// </summary>
        private Tuple<string, string> GetHotkey(string key)
        {
            if (string.IsNullOrEmpty(key) || key.EndsWith("+"))
                return null;

            var flags = key.Split('+');
            if (flags.Length > 1)
                return new Tuple<string, string>(flags[0], flags[1]);
            else
                return new Tuple<string, string>(null, flags[0]);
        }

        /// <summary>
        /// On a language change, rewrites entry 0 so the all-files label is shown in the new
        /// language; folder names are left as they are.
        /// </summary>
        public void RegisterLanguageChangedMessage()
        {
            this.MessengerInstance.Register<NotificationMessage<LanguageType>>(this, new Action<NotificationMessage<LanguageType>>((msg) =>
            {
                if (ScreenshotFilters.Count > 0)
                    ScreenshotFilters[0] = UtilityHelper.GetStringResources("Community_MediaFileFilter");
            }));
        }

        /// <summary>
        /// The filter control is shown only while at least one screenshot is listed.
        /// </summary>
        void RecentScreenshots_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.RecentScreenshots.Count > 0)
            {
                this.ShowFilterControl = true;
            }
            else
            {
                this.ShowFilterControl = false;
            }
        }

        /// <summary>
        /// Returns false for a path containing the Windows, Program Files or Program Files (x86)
        /// folder, or for a path that is part of the Program Files path. Example: "C:\Program
        /// Files\Shots" contains "C:\Program Files" and is rejected. The substring checks are
        /// case-sensitive.
        /// </summary>
        private bool CheckIsValidePath(string path)
        {
            if (path.Contains(Environment.GetFolderPath(Environment.SpecialFolder.Windows)) ||
                path.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)) ||
                path.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)) ||
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Contains(path)
                )
            {
                return false;
            }

            return true;
        }
    }
}
