/*
 * Keeps a live list of captured screenshots and video recordings from the configured capture save
 * directory, plus a list of filter labels: two localized fixed entries followed by folder names. A
 * CollectionViewSource over that list sorts and filters it by media type (ViewType) and by the
 * selected filter entry (FilterIndex). Construction fills the lists, builds the view, queues a
 * scan of existing files on the dispatcher and then starts a FileSystemWatcher. The watcher's
 * Created, Deleted and Renamed handlers keep both lists in step with the disk, and every list
 * change they make goes through DispatcherHelper.InvokeAsync. Cleanup clears the list and detaches
 * the watcher.
 */
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Community;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMRecordings : SlideBaseViewModel
    {
        #region Data

        /// <summary>
        /// Set when the viewer is opened and cleared by the viewer's Closed event.
        /// CanViewScreenshot returns its negation, so the detail command is disabled while a viewer
        /// is open.
        /// </summary>
        bool _isRecordingViewerOpened = false;
        /// <summary>
        /// Stays null if InitFileMonitor fails before construction, which is why ReleaseFileMonitor
        /// checks for null.
        /// </summary>
        FileSystemWatcher _fsWatcher = null;

        #endregion Data

        #region Public static member

        /// <summary>
        /// Entries are lower case because the handlers compare them against extensions passed
        /// through ToLower(). The same array is handed to MediaFileService for the initial scan and
        /// for folder scans.
        /// </summary>
        public static readonly string[] videoExtension = new string[3] { ".mpg", ".mp4", ".flv" };
        /// <summary>
        /// Checked the same way as videoExtension, against lower-cased extensions, when new or
        /// scanned images are accepted.
        /// </summary>
        public static readonly string[] imageExtension = SystemFileHelper.ImageFileExt;

        #endregion Public static member


        /// <summary>
        /// Source of RecentRecordingsViewSource. The watcher handlers add an item only when no item
        /// with the same FullPath exists. LoadRecords adds whatever the scan returns without that
        /// check.
        /// </summary>
        public ObservableCollection<MediaFileInfo> RecentRecordings { get; private set; }
        /// <summary>
        /// Position matters: index 0 and 1 hold the localized "most recent" and "all games" labels,
        /// and from index 2 on each entry is a folder name matched against
        /// MediaFileInfo.DirectoryName. OnFilterChanged and recordingsViewSource_Filter rely on
        /// this layout.
        /// </summary>
        public ObservableCollection<string> RecordingsFilters { get; private set; }

        #region Property RecentRecordingsViewSource

        /// <summary>
        /// The <see cref="RecentRecordingsViewSource" /> property's name.
        /// </summary>
        public const string RecentRecordingsViewSourcePropertyName = "RecentRecordingsViewSource";

        /// <summary>
        /// Built once in Init with RecentRecordings as its Source, so the UI sees list changes
        /// through this view.
        /// </summary>
        private CollectionViewSource _recentRecordingsViewSource;

        /// <summary>
        /// Sets and gets the RecentRecordingsViewSource property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public CollectionViewSource RecentRecordingsViewSource
        {
            get
            {
                return _recentRecordingsViewSource;
            }

            private set
            {
                if (_recentRecordingsViewSource == value)
                {
                    return;
                }

                _recentRecordingsViewSource = value;
                RaisePropertyChanged(RecentRecordingsViewSourcePropertyName);
            }
        }

        #endregion Property RecentRecordingsViewSource

        #region Property PurchasedGameViewedSource

        /// <summary>
        /// The <see cref="FilterIndex" /> property's name.
        /// </summary>
        public const string FilterIndexPropertyName = "FilterIndex";

        /// <summary>
        /// Index into RecordingsFilters. 1 switches the sort to folder grouping, and 2 or more
        /// restricts the view to one folder.
        /// </summary>
        private int _filterIndex;
        /// <summary>
        /// Sets and gets the FilterIndex property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int FilterIndex
        {
            get
            {
                return _filterIndex;
            }

            set
            {
                // Only a real change re-sorts and refilters the view, so assigning the current
                // value again does nothing.
                if (_filterIndex != value)
                {
                    _filterIndex = value;

                    RaisePropertyChanged(FilterIndexPropertyName);
                    OnFilterChanged();
                }
            }
        }

        /// <summary>
        /// Returns null for a missing or empty list or an index past the end, and maps -1 (no
        /// selection) to the first entry. Example: filters ["Most recent", "All games", "GameA"]
        /// with FilterIndex 2 give "GameA".
        /// </summary>
        public string FilterCategory
        {
            get
            {
                if (null == RecordingsFilters || RecordingsFilters.Count == 0 || FilterIndex >= RecordingsFilters.Count)
                    return null;

                if (FilterIndex == -1)
                    return RecordingsFilters[0];

                return RecordingsFilters[FilterIndex];
            }
        }

        /// <summary>
        /// Index 1 sorts by DirectoryName ascending so items group by folder. Any other index sorts
        /// by CreationTime newest first, the same order Init sets. Removing and re-adding the
        /// Filter handler keeps a single subscription and makes the view re-run the filter on every
        /// item with the current ViewType and FilterIndex.
        /// </summary>
        protected void OnFilterChanged()
        {
            //  Group the recordings
            if (_filterIndex == 1)
            {
                RecentRecordingsViewSource.SortDescriptions.Clear();
                RecentRecordingsViewSource.SortDescriptions.Add(new SortDescription("DirectoryName", ListSortDirection.Ascending));
            }
            else
            {
                RecentRecordingsViewSource.SortDescriptions.Clear();
                RecentRecordingsViewSource.SortDescriptions.Add(new SortDescription("CreationTime", ListSortDirection.Descending));
            }

            var viewSource = RecentRecordingsViewSource;
            if (null == viewSource)
                return;

            viewSource.Filter -= recordingsViewSource_Filter;
            viewSource.Filter += recordingsViewSource_Filter;
        }

        #endregion Property FilterClosedSource

        #region Property ViewType

        /// <summary>
        /// Read directly by recordingsViewSource_Filter, not through the property.
        /// </summary>
        private RecordingViewType viewType;
        /// <summary>
        /// Gets or sets the view type.
        /// </summary>
        /// <value>
        /// The view type.
        /// </value>
        public RecordingViewType ViewType
        {
            get
            {
                return viewType;
            }
            set
            {
                if (viewType != value)
                {
                    viewType = value;
                    this.RaisePropertyChanged("ViewType");

                    // A new view type re-runs OnFilterChanged, so items of the excluded media type
                    // leave or re-enter the view at once.
                    OnFilterChanged();

                }
            }
        }



        #endregion Property ViewType

        #region Command ViewMediaFileDetailCommand

        private RelayCommand<MediaFileInfo> _viewMediaFileDetailCommand;
        /// <summary>
        /// Gets the ViewMediaFileDetailCommand.
        /// </summary>
        public ICommand ViewMediaFileDetailCommand
        {
            get
            {
                // Created on first access. Its CanExecute follows _isRecordingViewerOpened, so it
                // turns false while a viewer is shown.
                return _viewMediaFileDetailCommand
                    ?? (_viewMediaFileDetailCommand = new RelayCommand<MediaFileInfo>(image => { ViewScreenshot(image); },
                                                          image => CanViewScreenshot(image)));
            }
        }

        #endregion Command ViewMediaFileDetailCommand

        #region Methods

        /// <summary>
        /// The argument is not used; only the open-viewer flag decides.
        /// </summary>
        private bool CanViewScreenshot(MediaFileInfo image)
        {
            return !_isRecordingViewerOpened;
        }


        /// <summary>
        /// A null item is ignored. Otherwise the flag is set before the modal is shown, so the
        /// command is already disabled while the viewer runs. The viewer view model comes from
        /// ViewModelLocator and is given the item and this instance as Parent. Its Closed event
        /// clears the flag again.
        /// </summary>
        private void ViewScreenshot(MediaFileInfo image)
        {
            if (null == image)
                return;

            _isRecordingViewerOpened = true;
            var vm = ViewModelLocator.GameCastRecordingViewerVM;
            vm.SelectedMedia = image;
            vm.Parent = this;
            vm.Closed += (s, e) =>
            {
                _isRecordingViewerOpened = false;
            };

            // Shows the viewer as a modal window and passes vm.OnClosed as the callback.
            ViewModelLocator.MainWindowVM.ShowModalWindow(vm, true, vm.OnClosed);

        }




        /// <summary>
        /// All set-up happens in Init, so the lists, the view and the watcher exist as soon as the
        /// object is built.
        /// </summary>
        public VMRecordings()
        {
            Init();
        }

        /// <summary>
        /// Clears the list and detaches and disposes the watcher before the base class cleanup
        /// runs.
        /// </summary>
        public override void Cleanup()
        {
            RecentRecordings.Clear();
            ReleaseFileMonitor();
            base.Cleanup();
        }



        /// <summary>
        /// Returns true when the file was moved to the recycle bin. For a video it then also
        /// recycles the sibling thumbnail with the same base name, and that second result is
        /// ignored. When an exception is thrown, success is judged only by whether the file is
        /// still on disk. RecentRecordings is not touched here; items are removed from it only in
        /// the Deleted handler.
        /// </summary>
        public bool DeleteRecordings(MediaFileInfo image)
        {

            try
            {
                if (!UtilityHelper.DeleteToRecycleBin(image.FullPath))
                {
                    return false;
                }
                if (image is VideoFileInfo)
                {
                    // Example: C:\Cap\Videos\GameA\clip.mp4 gives C:\Cap\Videos\GameA\clip.png,
                    // the same path the Created handler uses as PreviewUriSource.
                    string ss = image.DirectoryPath + "\\" + System.IO.Path.GetFileNameWithoutExtension(image.Name) + ".png";
                    UtilityHelper.DeleteToRecycleBin(ss);
                }

                return true;

            }
            catch
            {
                if (File.Exists(image.FullPath))
                    return false;
                else
                    return true;

            }


        }

        /// <summary>
        /// The order matters. The collection and the filter list must exist before the view source
        /// wraps one and LoadRecords appends folder names to the other. The default
        /// CreationTime-descending sort matches OnFilterChanged's non-1 branch. The watcher starts
        /// last.
        /// </summary>
        private void Init()
        {
            RecentRecordings = new ObservableCollection<MediaFileInfo>();
            InitFilter();

            CollectionViewSource viewSource = new CollectionViewSource() { Source = RecentRecordings };
            viewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("CreationTime", System.ComponentModel.ListSortDirection.Descending));
            viewSource.Filter += recordingsViewSource_Filter;

            RecentRecordingsViewSource = viewSource;

            LoadRecords();

            InitFileMonitor();
        }

        /// <summary>
        /// The first call creates the list with the two fixed labels and registers for language
        /// notifications. Each later notification re-enters the else branch, which replaces only
        /// slots 0 and 1 and leaves the folder entries alone.
        /// </summary>
        private void InitFilter()
        {
            if (null == RecordingsFilters)
            {
                RecordingsFilters = new ObservableCollection<string>();
                // Listen to the language
                this.MessengerInstance.Register<NotificationMessage<LanguageType>>(this, (msg) => { InitFilter(); });
                RecordingsFilters.Add(UtilityHelper.GetStringResources("GameCast_Recordings_MostRecent_normal"));
                RecordingsFilters.Add(UtilityHelper.GetStringResources("GameCast_Recordings_AllGames_normal"));
            }
            else
            {
                // The index is saved before the two labels are replaced and assigned back
                // afterwards. If FilterIndex was changed while the items were swapped, this
                // restores it; if not, the setter does nothing.
                var filterIndex = FilterIndex;
                RecordingsFilters[0] = UtilityHelper.GetStringResources("GameCast_Recordings_MostRecent_normal");
                RecordingsFilters[1] = UtilityHelper.GetStringResources("GameCast_Recordings_AllGames_normal");
                FilterIndex = filterIndex;
            }

        }

        /// <summary>
        /// Does nothing when no save directory is configured. The scan and the adds run together
        /// inside one dispatcher call, so both bound collections are changed on the dispatcher
        /// thread. A folder name is appended to RecordingsFilters only the first time it is seen.
        /// On an exception the failure is logged, and files added before it stay in the list.
        /// </summary>
        private void LoadRecords()
        {
            string rootPath = FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory;
            if (string.IsNullOrEmpty(rootPath))
                return;

            DispatcherHelper.InvokeAsync(new Action(() =>
            {
                try
                {
                    foreach (var file in MediaFileService.GetRecordingFiles(rootPath, imageExtension, videoExtension))
                    {
                        if (!RecordingsFilters.Contains(file.DirectoryName))
                            RecordingsFilters.Add(file.DirectoryName);

                        RecentRecordings.Add(file);
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMRecording]: LoadRecords failed: {0}{1}", ex.Message, ex.StackTrace));
                }

            }));

        }

        private void ShowTipDialog(string content)
        {
            VMDialogWindow vm = ViewModelLocator.DialogWindowVM;
            vm.Caption = UtilityHelper.GetStringResources("InformationTitle");
            vm.Content = content;
            vm.Show();
        }

        /// <summary>
        /// Makes up to four attempts (retryTime 0 to 3) to open the file, 500 ms apart, so it waits
        /// about two seconds at most. Open errors, such as a file still locked by its writer or not
        /// yet created, are swallowed. It returns the same way whether or not the file ever opened,
        /// so callers go on regardless.
        /// </summary>
        private async Task WaitFileAccessable(string filePath)
        {
            int retryTime = 0;
            while (retryTime <= 3)
            {
                try
                {
                    FileStream fileStream = new FileStream(filePath, FileMode.Open);
                    if (fileStream.CanRead)
                    {
                        fileStream.Close();
                        return;
                    }
                }
                catch { }
                await Task.Delay(500);
                ++retryTime;
            }
        }

        #region File create & delete monitor
        #region Init & release


        /// <summary>
        /// The save directory is created first because the FileSystemWatcher constructor needs an
        /// existing path. "*.*" together with IncludeSubdirectories makes the watcher report
        /// changes in the Videos and Screenshots game folders. Watcher events arrive off the UI
        /// thread, which is why the handlers queue their list changes on the dispatcher. Any
        /// failure is only logged, and the view model then runs without live updates.
        /// </summary>
        private void InitFileMonitor()
        {
            //  Monitor the file message
            //  Make sure the recent record is sync with the disk file
            try
            {
                if (!Directory.Exists(FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory))
                    Directory.CreateDirectory(FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory);

                _fsWatcher = new FileSystemWatcher(FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory, "*.*");
                _fsWatcher.EnableRaisingEvents = true;
                _fsWatcher.IncludeSubdirectories = true;
                _fsWatcher.Created += _fsWatcher_Created;
                _fsWatcher.Deleted += _fsWatcher_Deleted;
                _fsWatcher.Renamed += _fsWatcher_Renamed;

            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[VMRecording]: InitFileMonitor failed: {0}{1}", e.Message, e.StackTrace));
            }
        }

        /// <summary>
        /// Detaches the three handlers and then disposes the watcher. The field keeps its reference
        /// after disposal.
        /// </summary>
        private void ReleaseFileMonitor()
        {
            if (null != _fsWatcher)
            {
                _fsWatcher.Created -= _fsWatcher_Created;
                _fsWatcher.Deleted -= _fsWatcher_Deleted;
                _fsWatcher.Renamed -= _fsWatcher_Renamed;
                _fsWatcher.Dispose();
            }
        }
        #endregion Init & release

        /// <summary>
        /// Accepts only paths that start with &lt;SaveDirectory&gt;\Videos or
        /// &lt;SaveDirectory&gt;\Screenshots. Trimming the trailing backslash makes "C:\Cap\" and
        /// "C:\Cap" give the same prefix, for example C:\Cap\Videos.
        /// </summary>
        private bool IsValidFilePath(string filePath)
        {
            string videoSavePath = FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory.TrimEnd(new char[] { '\\' }) + "\\" + "Videos";
            string imageSavePath = FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory.TrimEnd(new char[] { '\\' }) + "\\" + "Screenshots";
            if (filePath.StartsWith(videoSavePath) || filePath.StartsWith(imageSavePath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles three cases: an image outside the Videos folder, a video inside it, and an
        /// extensionless path treated as a new folder. The 300 ms delay gives the writer time
        /// before the path is inspected.
        /// </summary>
        private async void _fsWatcher_Created(object sender, FileSystemEventArgs e)
        {
            //make sure it's begin with the root path, Videos and  
            if (!IsValidFilePath(e.FullPath))
                return;

            await Task.Delay(300);

            string ext = System.IO.Path.GetExtension(e.FullPath).ToLower();
            string rootPath = FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory;
            // Whether an item counts as a video depends on its path lying under the Videos folder,
            // not on its extension. So a .png thumbnail in Videos matches neither of the first two
            // branches and is never added as an image.
            bool isVideo = e.FullPath.Contains(rootPath.TrimEnd(new char[] { '\\' }) + "\\" + "Videos");
            if (!isVideo && imageExtension.Contains(ext))
            {
                // Waits until the image itself can be opened, so FileInfo reads its final
                // metadata.
                await WaitFileAccessable(e.FullPath);

                FileInfo file = new FileInfo(e.FullPath);

                ImageFileInfo img = new ImageFileInfo()
                {
                    Name = file.Name,
                    DirectoryName = file.Directory.Name,
                    CreationTime = file.CreationTime,
                    FullPath = e.FullPath,
                    PreviewUriSource = e.FullPath,
                };
                // Adds the item only if its path is not already listed, which guards against
                // repeated Created events. Its folder becomes a filter entry if new.
                DispatcherHelper.InvokeAsync(new Action(() =>
                {
                    if (!RecentRecordings.Any(f => f.FullPath == e.FullPath))
                    {
                        RecentRecordings.Add(img);
                    }

                    if (!RecordingsFilters.Contains(img.DirectoryName))
                        RecordingsFilters.Add(img.DirectoryName);

                }));

            }
            else if (isVideo && videoExtension.Contains(ext))
            {
                //给视频截图
                await WaitFileAccessable(string.Format("{0}\\{1}.png", System.IO.Path.GetDirectoryName(e.FullPath), System.IO.Path.GetFileNameWithoutExtension(e.FullPath)));

                // The wait above targets the sibling .png thumbnail, not the video; for example,
                // ...\GameA\clip.mp4 waits for ...\GameA\clip.png, which then becomes
                // PreviewUriSource. The item is built on a background task, and only the
                // collection changes are queued back to the dispatcher, with the same duplicate
                // check as for images.
                await Task.Factory.StartNew(() =>
                {
                    FileInfo file = new FileInfo(e.FullPath);
                    VideoFileInfo vf = new VideoFileInfo()
                    {
                        Name = file.Name,
                        DirectoryName = file.Directory.Name,
                        CreationTime = file.CreationTime,
                        FullPath = e.FullPath,
                    };

                    vf.PreviewUriSource = string.Format("{0}\\{1}.png", System.IO.Path.GetDirectoryName(vf.FullPath), System.IO.Path.GetFileNameWithoutExtension(vf.FullPath));

                    DispatcherHelper.InvokeAsync(new Action(() =>
                    {
                        if (!RecentRecordings.Any(f => f.FullPath == e.FullPath))
                        {
                            RecentRecordings.Add(vf);
                        }

                        if (!RecordingsFilters.Contains(vf.DirectoryName))
                            RecordingsFilters.Add(vf.DirectoryName);
                    }));

                });

            }
            else if (string.IsNullOrEmpty(System.IO.Path.GetExtension(e.FullPath)))
            {
                // An extensionless path is assumed to be a directory. Its name is offered as a
                // filter right away, and its contents are then scanned on a background task.
                var dir = new DirectoryInfo(e.FullPath);
                DispatcherHelper.InvokeAsync(new Action(() =>
                {
                    if (!RecordingsFilters.Contains(dir.Name))
                        RecordingsFilters.Add(dir.Name);

                }));


                await Task.Factory.StartNew(() =>
                {
                    if (isVideo)
                    {
                        try
                        {
                            // Videos still in use are skipped. Each remaining one gets a .png
                            // preview path and is added on the dispatcher unless its path is
                            // already listed.
                            foreach (var file in MediaFileService.GetVideoFiles(e.FullPath, videoExtension))
                            {
                                if (!SystemFileHelper.CheckFileIsInUse(file.FullPath))
                                {
                                    VideoFileInfo vf = new VideoFileInfo()
                                    {
                                        Name = file.Name,
                                        DirectoryName = file.DirectoryName,
                                        CreationTime = file.CreationTime,
                                        FullPath = file.FullPath,
                                    };

                                    vf.PreviewUriSource = string.Format("{0}\\{1}.png", System.IO.Path.GetDirectoryName(vf.FullPath), System.IO.Path.GetFileNameWithoutExtension(vf.FullPath));

                                    DispatcherHelper.InvokeAsync(new Action(() =>
                                    {
                                        if (!RecentRecordings.Any(f => f.FullPath == vf.FullPath))
                                            RecentRecordings.Add(vf);
                                    }));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UtilityHelper.PrintLog(string.Format("[VMRecording]: Load folder videos failed: {0}{1}", ex.Message, ex.StackTrace));
                        }
                    }
                    else
                    {
                        try
                        {
                            // Only files whose lower-cased extension is in imageExtension are
                            // added, each on the dispatcher with the same duplicate check.
                            foreach (var file in MediaFileService.GetImageFiles(e.FullPath))
                            {
                                string extension = System.IO.Path.GetExtension(file.FullPath).ToLower();
                                if (imageExtension.Contains(extension))
                                {
                                    DispatcherHelper.InvokeAsync(new Action(() =>
                                    {
                                        if (!RecentRecordings.Any(f => f.FullPath == file.FullPath))
                                            RecentRecordings.Add(file);
                                    }));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UtilityHelper.PrintLog(string.Format("[VMRecording]: Load folder images failed: {0}{1}", ex.Message, ex.StackTrace));
                        }
                    }
                });

            }
        }

        /// <summary>
        /// Images, videos and extensionless paths (taken as folders) are handled separately. Every
        /// change is queued on the dispatcher.
        /// </summary>
        async private void _fsWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            //make sure it's begin with the root path, Videos and  
            if (!IsValidFilePath(e.FullPath))
                return;

            string str = System.IO.Path.GetExtension(e.FullPath);
            // A game's screenshot and video folders share one name and one filter entry. So the
            // entry is removed only when no remaining item lives in this folder or in the
            // same-named folder under Videos. Example: deleting the last Screenshots\GameA\a.png
            // while Videos\GameA\clip.mp4 remains keeps "GameA".
            if (SystemFileHelper.CheckFileIsImage(e.FullPath))
            {
                DispatcherHelper.InvokeAsync(new Action(() =>
                {
                    var removeObj = RecentRecordings.FirstOrDefault(f => f.FullPath == e.FullPath);
                    if (null != removeObj && RecentRecordings.Contains(removeObj))
                    {
                        RecentRecordings.Remove(removeObj);
                        var directory = System.IO.Path.GetDirectoryName(removeObj.FullPath);

                        var videoRootDir = FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory.TrimEnd(new char[] { '\\' }) + "\\" + "Videos" + "\\" + new DirectoryInfo(System.IO.Path.GetDirectoryName(removeObj.FullPath)).Name;
                        if (!RecentRecordings.Any(f => System.IO.Path.GetDirectoryName(f.FullPath) == directory)
                            && !RecentRecordings.Any(f => System.IO.Path.GetDirectoryName(f.FullPath) == videoRootDir))
                        {
                            DirectoryInfo dir = new DirectoryInfo(directory);
                            RecordingsFilters.Remove(dir.Name);
                        }
                    }
                }));

            }
            else
            {
                //  It may be video file, ext like: .mp4 & .flv
                if (videoExtension.Contains(str.ToLower()))
                {
                    DispatcherHelper.InvokeAsync(new Action(() =>
                    {
                        var removeObj = RecentRecordings.FirstOrDefault(f => f.FullPath == e.FullPath);
                        if (null != removeObj && RecentRecordings.Contains(removeObj))
                        {
                            RecentRecordings.Remove(removeObj);
                            var directory = System.IO.Path.GetDirectoryName(removeObj.FullPath);

                            var imageRootDir = FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory.TrimEnd(new char[] { '\\' }) + "\\" + "Screenshots" + "\\" + new DirectoryInfo(System.IO.Path.GetDirectoryName(removeObj.FullPath)).Name;

                            if (!RecentRecordings.Any(f => System.IO.Path.GetDirectoryName(f.FullPath) == directory)
                                && !RecentRecordings.Any(f => System.IO.Path.GetDirectoryName(f.FullPath) == imageRootDir))
                            {
                                DirectoryInfo dir = new DirectoryInfo(directory);
                                RecordingsFilters.Remove(dir.Name);
                            }
                        }
                    }));
                }
                else if (string.IsNullOrEmpty(System.IO.Path.GetExtension(e.FullPath)))
                {
                    // Removes every item under the deleted folder, walking backwards so removals
                    // do not shift indexes not yet visited. The appended backslash keeps a sibling
                    // such as GameA2 from matching GameA.
                    DispatcherHelper.InvokeAsync(new Action(() =>
                    {
                        DirectoryInfo newDir = new DirectoryInfo(e.FullPath);

                        for (int i = RecentRecordings.Count - 1; i >= 0; i--)
                        {
                            if (!string.IsNullOrEmpty(RecentRecordings[i].FullPath) && (RecentRecordings[i].FullPath).StartsWith(newDir.FullName.TrimEnd('\\') + "\\"))
                            {
                                RecentRecordings.Remove(RecentRecordings[i]);
                            }
                        }

                        // Queued after the removal pass. It rebuilds the filter list from scratch:
                        // the two labels plus the folder of each remaining item. It then resets
                        // the selection to "most recent", because the old index may now point past
                        // the list or at another folder.
                        DispatcherHelper.InvokeAsync(new Action(() =>
                        {
                            RecordingsFilters.Clear();
                            RecordingsFilters.Add(UtilityHelper.GetStringResources("GameCast_Recordings_MostRecent_normal"));
                            RecordingsFilters.Add(UtilityHelper.GetStringResources("GameCast_Recordings_AllGames_normal"));

                            foreach (var itm in RecentRecordings)
                            {
                                if (!RecordingsFilters.Contains(itm.DirectoryName))
                                    RecordingsFilters.Add(itm.DirectoryName);
                            }

                            FilterIndex = 0;
                        }));
                    }));
                }
            }


        }

        /// <summary>
        /// Only the new path is checked against the Videos and Screenshots prefixes. Renamed images
        /// and extensionless paths are handled; other renamed files change nothing here.
        /// </summary>
        private void _fsWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            //make sure it's begin with the root path, Videos and  
            if (!IsValidFilePath(e.FullPath))
                return;

            if (SystemFileHelper.CheckFileIsImage(e.FullPath))
            {
                DispatcherHelper.InvokeAsync(new Action(() =>
                {
                    // The item is found by its old path. Only FullPath and Name change, since
                    // renaming a file keeps its folder.
                    var fileInRecords = RecentRecordings.FirstOrDefault(f => f.FullPath == e.OldFullPath);
                    if (null != fileInRecords)
                    {
                        FileInfo file = new FileInfo(e.FullPath);
                        fileInRecords.FullPath = file.FullName;
                        fileInRecords.Name = file.Name;
                    }
                }));
            }
            else if (string.IsNullOrEmpty(Path.GetExtension(e.FullPath)))
            {
                // For a renamed folder, its filter entry is swapped for the new name. Items whose
                // DirectoryName and parent path (case-insensitive) both match the old folder move
                // to the new folder. Each FullPath is rebuilt as the new folder plus the item's
                // Name.
                DirectoryInfo newDir = new DirectoryInfo(e.FullPath);
                DirectoryInfo oldDir = new DirectoryInfo(e.OldFullPath);

                DispatcherHelper.InvokeAsync(new Action(() =>
                {
                    RecordingsFilters.Remove(new DirectoryInfo(e.OldFullPath).Name);
                    RecordingsFilters.Add(newDir.Name);

                    foreach (var item in RecentRecordings)
                    {
                        if (item.DirectoryName == oldDir.Name && string.Equals(Path.GetDirectoryName(item.FullPath), oldDir.FullName.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                        {
                            item.DirectoryName = newDir.Name;
                            item.FullPath = string.Format(@"{0}\{1}", newDir.FullName, item.Name);
                        }
                    }
                }));
            }
        }
        #endregion File create & delete monitor


        /// <summary>
        /// The entry starts out accepted. First the ViewType rejects the other media type. Then,
        /// for FilterIndex 2 or more, only items whose DirectoryName equals FilterCategory stay.
        /// Indexes 0 and 1 differ only in sort order. Example: ViewType Video and FilterIndex 2
        /// ("GameA") reject every screenshot and any video from GameB, and accept videos from
        /// GameA.
        /// </summary>
        private void recordingsViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (null == e.Item)
                return;

            if (viewType != RecordingViewType.All)
            {
                if (viewType == RecordingViewType.Screenshot && e.Item is VideoFileInfo)
                {
                    e.Accepted = false;
                }
                else if (viewType == RecordingViewType.Video && e.Item is ImageFileInfo)
                {
                    e.Accepted = false;
                }
            }

            if (e.Accepted && _filterIndex >= 2)
            {
                if (string.Equals((e.Item as MediaFileInfo).DirectoryName, FilterCategory))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }
        #endregion Methods
    }
}
