/*
 * Keeps a list of the video files found under the user's configured video folder and shows it
 * through a sorted, filtered collection view. InitRecentVideos rebuilds both RecentVideos and the
 * folder filter list. It scans the disk on a worker thread and adds the results after the await.
 * FilterIndex picks one folder name and refreshes the view. ViewVideo hands the same RecentVideos
 * collection to the video player and blocks a second open until that player raises Closed.
 * DeleteVideo is how the player removes a file, and it keeps the filter list in step with the
 * videos that remain.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Community;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.GameCast;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// The recorded videos of the community section (VideoCaptureView): the videos under the user's video location,
    /// newest first, filtered by their folder (one per game); opens one in the video player.
    /// </summary>
    public class VMVideoCapture : SlideBaseViewModel
    {
        private readonly UserConfig _userConfig;
        /// <summary>
        /// Set by ViewVideo and cleared by the player's Closed event; while it is set, the view
        /// command's can-execute check returns false.
        /// </summary>
        private bool _isOpenedVideoPlayer;

        public ObservableCollection<MediaFileInfo> RecentVideos { get; private set; }

        public ObservableCollection<string> VideoFilters { get; private set; }

        public CollectionViewSource RecentVideosViewSource { get; private set; }

        public bool EnableVideoCapture
        {
            get { return _userConfig != null && _userConfig.EnableVideoCapture; }
            set
            {
                // With no user config loaded, the setter does nothing and the getter reports
                // false.
                if (_userConfig == null || _userConfig.EnableVideoCapture == value)
                    return;

                _userConfig.EnableVideoCapture = value;
                RaisePropertyChanged(() => EnableVideoCapture);
                // The save starts after the change is raised, and its result is not used here.
                ConfigService.SaveUserConfigAsync(_userConfig);
            }
        }

        public string VideoLocation
        {
            get { return _userConfig != null ? _userConfig.VideoLocation : null; }
        }

        private int _filterIndex;

        public int FilterIndex
        {
            get { return _filterIndex; }
            set
            {
                // Set returns true only when the index really changed, and the refresh makes the
                // filter predicate run again against the newly chosen folder. View is null-checked
                // because the source may not have built a view yet.
                if (Set(() => FilterIndex, ref _filterIndex, value))
                {
                    RecentVideosViewSource.View?.Refresh();
                }
            }
        }

        private bool _showFilterControl;

        public bool ShowFilterControl
        {
            get { return _showFilterControl; }
            set { Set(() => ShowFilterControl, ref _showFilterControl, value); }
        }

        private RelayCommand<MediaFileInfo> _viewMediaFileDetailCommand;

        public ICommand ViewMediaFileDetailCommand
        {
            get
            {
                // The command is built on first access. Its can-execute check ignores the
                // parameter and looks only at whether a player is already open.
                return _viewMediaFileDetailCommand
                    ?? (_viewMediaFileDetailCommand = new RelayCommand<MediaFileInfo>(ViewVideo, video => !_isOpenedVideoPlayer));
            }
        }

        public VMVideoCapture()
        {
            Index = 1;
            _userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            RecentVideos = new ObservableCollection<MediaFileInfo>();
            // The filter control shows only while at least one video is listed, and this is
            // re-evaluated on every add, remove and clear.
            RecentVideos.CollectionChanged += (s, e) => ShowFilterControl = RecentVideos.Count > 0;
            VideoFilters = new ObservableCollection<string>();

            RecentVideosViewSource = new CollectionViewSource { Source = RecentVideos };
            // Newest first. The sort names the CreationTime property as a string, so the listed
            // items must expose a property with that name.
            RecentVideosViewSource.SortDescriptions.Add(new SortDescription("CreationTime", ListSortDirection.Descending));
            RecentVideosViewSource.Filter += RecentVideosViewSource_Filter;
        }

        /// <summary>Lists the videos under the video location anew.</summary>
        public async void InitRecentVideos()
        {
            // Clearing both collections first means a repeated call starts over instead of adding
            // duplicates. Resetting FilterIndex to 0 keeps it from pointing past the rebuilt
            // filter list.
            RecentVideos.Clear();
            VideoFilters.Clear();
            // Entry 0 is the localized catch-all item, which the filter predicate treats as no
            // filter.
            VideoFilters.Add(UtilityHelper.GetStringResources("Community_MediaFileFilter"));
            FilterIndex = 0;

            string location = VideoLocation;
            // A folder that is unset or missing leaves the lists holding only that catch-all
            // entry.
            if (string.IsNullOrEmpty(location) || !Directory.Exists(location))
                return;

            // The directory scan runs on a thread-pool thread. Any exception is logged and
            // replaced by an empty list, so the loop below still runs.
            var videos = await Task.Run(() =>
            {
                try
                {
                    return MediaFileService.GetVideoFiles(location, VMRecordings.videoExtension).ToList();
                }
                catch (Exception e)
                {
                    UtilityHelper.PrintLog(string.Format("[VMVideoCapture] InitRecentVideos failed: {0}", e));
                    return new System.Collections.Generic.List<VideoFileInfo>();
                }
            });

            // Items are added one by one after the await. Each distinct DirectoryName becomes one
            // filter entry, in the order it is first met. For example, videos in folders A, B, A
            // give the filters [all, A, B].
            foreach (var video in videos)
            {
                if (!VideoFilters.Contains(video.DirectoryName))
                    VideoFilters.Add(video.DirectoryName);
                RecentVideos.Add(video);
            }
        }

        /// <summary>Moves the video and its preview to the recycle bin and drops it from the list.</summary>
        public bool DeleteVideo(MediaFileInfo video)
        {
            // When the video file itself can't be moved to the recycle bin, the list is left
            // unchanged and the method returns false.
            if (video == null || !UtilityHelper.DeleteToRecycleBin(video.FullPath))
                return false;

            // The result of deleting the preview is ignored, so a preview that stays behind does
            // not stop the video from leaving the list.
            if (!string.IsNullOrEmpty(video.PreviewUriSource) && File.Exists(video.PreviewUriSource))
                UtilityHelper.DeleteToRecycleBin(video.PreviewUriSource);

            RecentVideos.Remove(video);
            // A folder's filter entry is removed only when no remaining video has the same
            // DirectoryName.
            if (!RecentVideos.Any(v => v.DirectoryName == video.DirectoryName))
                VideoFilters.Remove(video.DirectoryName);
            return true;
        }

        public override void Cleanup()
        {
            RecentVideos.Clear();
            base.Cleanup();
        }

        private void ViewVideo(MediaFileInfo video)
        {
            // Only VideoFileInfo items open the player; other MediaFileInfo kinds are ignored.
            var videoFile = video as VideoFileInfo;
            if (videoFile == null)
                return;

            _isOpenedVideoPlayer = true;
            var vm = ViewModelLocator.VideoPlayerVM;
            vm.Parent = this;
            vm.RecentVideos = RecentVideos;
            vm.VideoFile = videoFile;
            vm.Closed += (s, e) => _isOpenedVideoPlayer = false;
            // The player's OnClosed is passed as the close callback; it cleans the player up and
            // then raises Closed, which clears the flag above.
            ViewModelLocator.MainWindowVM.ShowModalWindow(vm, true, vm.OnClosed);
        }

        private void RecentVideosViewSource_Filter(object sender, FilterEventArgs e)
        {
            var video = e.Item as MediaFileInfo;
            // Index 0, or an index outside the filter list, accepts every video. Any other index
            // keeps only the videos whose DirectoryName matches that entry. For example, with the
            // filters [all, A, B] and FilterIndex 2, only the videos in folder B are shown.
            e.Accepted = video != null && (FilterIndex <= 0 || FilterIndex >= VideoFilters.Count || video.DirectoryName == VideoFilters[FilterIndex]);
        }
    }
}
