/*
 * Drives a MediaElement supplied by the view, in manual mode, through three states: Stopped,
 * Playing and Paused. The source is set only when playback starts from Stopped, so Play after
 * Pause resumes instead of reloading. StopPlayVideo clears the source and resets Position. It runs
 * when the video changes, when playback ends, on delete and on cleanup. While the video plays, a
 * timer copies the element's position into Position, and a flag keeps those copies from being
 * treated as seeks. OnClosed, called by the main window, cleans up and then raises Closed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// Plays the recorded videos one by one over the main window (VideoPlayerView): the view hands over the media
    /// element of the video shown; play, pause, seek (Position, in seconds), delete and share.
    /// </summary>
    public class VMVideoPlayer : BaseViewModel
    {
        private readonly DispatcherTimer _progressTimer;
        /// <summary>
        /// True only inside UpdatePosition, so the Position setter knows the value came from the
        /// element and must not seek.
        /// </summary>
        private bool _isUpdatingPosition;

        public VMVideoPlayer()
        {
            // A DispatcherTimer ticks on the dispatcher thread, so UpdatePosition can read the
            // MediaElement directly. It runs only between PlayVideo and the next pause or stop.
            _progressTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            _progressTimer.Tick += (s, e) => UpdatePosition();
        }

        /// <summary>The video list that opened the player and deletes its files.</summary>
        public VMVideoCapture Parent { get; set; }

        private ObservableCollection<MediaFileInfo> _recentVideos;

        public ObservableCollection<MediaFileInfo> RecentVideos
        {
            get { return _recentVideos; }
            set { Set(() => RecentVideos, ref _recentVideos, value); }
        }

        private VideoFileInfo _videoFile;

        public VideoFileInfo VideoFile
        {
            get { return _videoFile; }
            set
            {
                if (_videoFile != value)
                {
                    // Stopping before the swap unloads the old source, so the next PlayVideo
                    // starts from Stopped and loads the new file.
                    StopPlayVideo();
                    _videoFile = value;
                    RaisePropertyChanged(() => VideoFile);
                }
            }
        }

        private MediaElement _mediaPlayer;

        public MediaElement MediaPlayer
        {
            get { return _mediaPlayer; }
            set
            {
                if (_mediaPlayer == value)
                    return;

                // The handlers move from the old element to the new one, so an element that has
                // been replaced no longer drives this view model.
                if (_mediaPlayer != null)
                {
                    _mediaPlayer.MediaOpened -= MediaPlayer_MediaOpened;
                    _mediaPlayer.MediaEnded -= MediaPlayer_MediaEnded;
                }
                _mediaPlayer = value;
                if (_mediaPlayer != null)
                {
                    // Manual mode means the element plays only when Play is called, which
                    // PlayVideo does.
                    _mediaPlayer.LoadedBehavior = MediaState.Manual;
                    _mediaPlayer.MediaOpened += MediaPlayer_MediaOpened;
                    _mediaPlayer.MediaEnded += MediaPlayer_MediaEnded;
                }
                RaisePropertyChanged(() => MediaPlayer);
            }
        }

        private VideoPlayState _playState = VideoPlayState.Stopped;

        public VideoPlayState PlayState
        {
            get { return _playState; }
            private set { Set(() => PlayState, ref _playState, value); }
        }

        private double _duration;

        public double Duration
        {
            get { return _duration; }
            private set { Set(() => Duration, ref _duration, value); }
        }

        private double _position;

        /// <summary>Seconds played; setting it seeks.</summary>
        public double Position
        {
            get { return _position; }
            set
            {
                // A seek happens only for a real change made outside UpdatePosition. For example,
                // a slider set to 12.5 moves the element to 12.5 s, while a timer reading of 12.5
                // causes no seek.
                if (Set(() => Position, ref _position, value) && !_isUpdatingPosition && MediaPlayer != null)
                {
                    MediaPlayer.Position = TimeSpan.FromSeconds(value);
                }
            }
        }

        public event EventHandler Closed;

        private RelayCommand _videoPlayCommand;

        public RelayCommand VideoPlayCommand
        {
            get { return _videoPlayCommand ?? (_videoPlayCommand = new RelayCommand(PlayVideo, () => MediaPlayer != null && VideoFile != null)); }
        }

        private RelayCommand _videoPauseCommand;

        public RelayCommand VideoPauseCommand
        {
            get { return _videoPauseCommand ?? (_videoPauseCommand = new RelayCommand(PausePlayVideo, () => PlayState == VideoPlayState.Playing)); }
        }

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(Close)); }
        }

        private RelayCommand<ShareCommandType> _shareCommand;

        public ICommand ShareCommand
        {
            get
            {
                return _shareCommand ?? (_shareCommand = new RelayCommand<ShareCommandType>(type =>
                {
                    // Pausing first stops playback while the publish dialog is up. If the video is
                    // not playing, the pause does nothing.
                    PausePlayVideo();
                    VMPublish.Show(VideoFile, type);
                }));
            }
        }

        public void PlayVideo()
        {
            if (MediaPlayer == null || VideoFile == null)
                return;

            // Only a stopped player loads the file; a paused player keeps its source and resumes
            // from its current position.
            if (PlayState == VideoPlayState.Stopped)
                MediaPlayer.Source = new Uri(VideoFile.FullPath, UriKind.RelativeOrAbsolute);
            MediaPlayer.Play();
            PlayState = VideoPlayState.Playing;
            _progressTimer.Start();
        }

        public void PausePlayVideo()
        {
            if (MediaPlayer == null || PlayState != VideoPlayState.Playing)
                return;

            MediaPlayer.Pause();
            PlayState = VideoPlayState.Paused;
            _progressTimer.Stop();
        }

        /// <summary>Deletes the video shown (the list that opened the player drops it).</summary>
        public void DeleteVideo()
        {
            // The video is taken before StopPlayVideo, which clears the element's source before
            // the parent moves the file to the recycle bin. With no parent, the video is only
            // stopped.
            var video = VideoFile;
            StopPlayVideo();
            if (Parent != null)
                Parent.DeleteVideo(video);
        }

        public void Close()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        /// <summary>Run by the main window once the player is closed.</summary>
        public void OnClosed()
        {
            // Cleanup runs before Closed, so the listener sees a player that is already stopped
            // and detached from its media element.
            Cleanup();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public override void Cleanup()
        {
            StopPlayVideo();
            // Setting this to null goes through the setter, which detaches the MediaOpened and
            // MediaEnded handlers.
            MediaPlayer = null;
            base.Cleanup();
        }

        private void StopPlayVideo()
        {
            _progressTimer.Stop();
            if (MediaPlayer != null)
            {
                MediaPlayer.Stop();
                MediaPlayer.Source = null;
            }
            PlayState = VideoPlayState.Stopped;
            // This runs outside UpdatePosition. If an element is still attached and the position
            // was not already 0, it also seeks that element to 0.
            Position = 0;
        }

        private void UpdatePosition()
        {
            if (MediaPlayer == null)
                return;

            _isUpdatingPosition = true;
            Position = MediaPlayer.Position.TotalSeconds;
            _isUpdatingPosition = false;
        }

        private void MediaPlayer_MediaOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            // Duration changes only when the media reports a time span; otherwise it keeps its
            // previous value. The value is also written onto the file item.
            if (MediaPlayer.NaturalDuration.HasTimeSpan)
            {
                Duration = MediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                if (VideoFile != null)
                    VideoFile.Duration = Duration;
            }
        }

        private void MediaPlayer_MediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            // At the end of the video the player returns to Stopped at position 0, so Play loads
            // the file again from the start.
            StopPlayVideo();
        }
    }
}
