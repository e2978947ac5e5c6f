/*
 * Code-behind for a video player popup that shows VideoFileInfo items in a GalleryControl and
 * drives playback through a VMVideoPlayer data context. On Loaded it selects the view model's
 * current video with the transition switched off. When a gallery transition completes, the new
 * item and the MediaElement found in its visual root are pushed into the view model. Dragging the
 * progress slider pauses and then resumes through the view model's commands. Deleting snapshots
 * the current frame or its preview into an overlay, deletes through the view model, then shrinks
 * the overlay over the next item or closes the popup when none remain.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.Toolkit.Windows;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.GameStore.Helpers;

using Visual = System.Windows.Media.Visual;

namespace Ixtelin.Evnelia.View.Community
{
    /// <summary>
    /// VideoPlayerView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayerView : UserControl
    {
        #region Constructors
        public VideoPlayerView()
        {
            this.InitializeComponent();

            // Detaches the delete overlay from the inherited data context; its image is set
            // directly by PrepareToDoDeleteAnimation.
            DeleteAnimationTarget.DataContext = null;

            this.Loaded += new RoutedEventHandler(VideoPlayerView_Loaded);
            this.Unloaded += new RoutedEventHandler(VideoPlayerView_Unloaded);

            // Marking left clicks as handled stops them from bubbling past the player host.
            gridVideoPlayerHost.MouseLeftButtonDown += (s, e) => { e.Handled = true; };
        }
        #endregion

        private VMVideoPlayer _videoPlayerVM;

        private void VideoPlayerView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_videoPlayerVM != null)
            {
                _videoPlayerVM.Cleanup();
            }
        }

        private void VideoPlayerView_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a VMVideoPlayer the initial selection is skipped; SetElementToViewModel
            // tries the data context again later.
            _videoPlayerVM = this.DataContext as VMVideoPlayer;

            if (null == _videoPlayerVM)
            {
                return;
            }

            VideoFileInfo defaultVideo = _videoPlayerVM.VideoFile;
            // Scheduling on the current synchronization context queues the selection on the UI
            // thread, so it runs after this Loaded handler returns rather than inside it.
            Task
                .Factory.StartNew(() =>
                {
                    // Transition is off for this one assignment so the first video appears without
                    // animation; the earlier setting is then restored.
                    bool orignalFlag = Gallery.IsUseTransition;
                    Gallery.IsUseTransition = false;
                    Gallery.SelectedValue = defaultVideo;
                    Gallery.IsUseTransition = orignalFlag;
                },
                                  new System.Threading.CancellationToken(),
                                  TaskCreationOptions.None,
                                  TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Resumes playback once scrubbing ends, pairing with the pause on drag start; both check
        /// CanExecute first.
        /// </summary>
        private void sliderVideoProgress_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_videoPlayerVM.VideoPlayCommand.CanExecute(null))
            {
                _videoPlayerVM.VideoPlayCommand.Execute(null);
            }
        }

        /// <summary>
        /// Pausing while the thumb is dragged keeps the video from playing during scrubbing.
        /// </summary>
        private void sliderVideoProgress_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (_videoPlayerVM.VideoPauseCommand.CanExecute(null))
            {
                _videoPlayerVM.VideoPauseCommand.Execute(null);
            }
        }

        private void OnGallerySelectedValueHostContentTransitionCompleted(object sender, TransitionContentChangedArgs e)
        {
            SetElementToViewModel(e);
        }

        private void SetElementToViewModel(TransitionContentChangedArgs e)
        {
            // Falls back to the data context when a transition completes before Loaded has cached
            // the view model.
            _videoPlayerVM = _videoPlayerVM ?? this.DataContext as VMVideoPlayer;

            if (null == _videoPlayerVM)
            {
                return;
            }

            VideoFileInfo newVideoFile = e.newContent as VideoFileInfo;
            if (null == newVideoFile)
            {
                return;
            }

            // The MediaElement sits inside the shown item's visuals, so it is found by name in the
            // new root; if any lookup fails the view model keeps its previous file and player.
            FrameworkElement root = e.NewVisualRoot as FrameworkElement;
            if (null == root)
            {
                return;
            }

            MediaElement mediaElement = root.FindName("mediaElement") as MediaElement;
            if (null == mediaElement)
            {
                return;
            }
            // File and player are set together so later pause, play and frame capture act on the
            // element of the item now shown.
            _videoPlayerVM.VideoFile = newVideoFile;
            _videoPlayerVM.MediaPlayer = mediaElement;
        }

        private void OnDeleteMenuSubMenuOpened(object sender, RoutedEventArgs e)
        {
            // Opening the confirmation submenu pauses playback while the user decides.
            if (_videoPlayerVM != null && _videoPlayerVM.VideoFile != null)
            {
                // 暂停视频的播放。
                _videoPlayerVM.PausePlayVideo();
            }
        }

        private void OnDeleteCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DeleteMenu.IsSubmenuOpen = false;
        }

        private async void OnDeleteConfirmButtonClick(object sender, RoutedEventArgs e)
        {
            // Nothing to delete, so only the confirmation is closed.
            if (_videoPlayerVM == null || _videoPlayerVM.VideoFile == null)
            {
                DeleteMenu.IsSubmenuOpen = false;
                return;
            }

            // 暂停视频的播放。
            _videoPlayerVM.PausePlayVideo();

            // The snapshot is taken before deletion, while the current item and its MediaElement
            // are still on screen.
            PrepareToDoDeleteAnimation(_videoPlayerVM.VideoFile);

            // 记录原始 Gallery 的切换动画的状态。
            bool orignalFlag = Gallery.IsUseTransition;
            // 禁用 Gallery 的切换动画。
            Gallery.IsUseTransition = false;

            // Remembered so the same slot can be re-selected after deletion; with 5 items and
            // index 2 deleted, index 2 stays valid among the 4 left.
            int oldSelectedIndex = Gallery.SelectedIndex;


            // 删除此视频文件
            _videoPlayerVM.DeleteVideo();
            DeleteMenu.IsSubmenuOpen = false;

            // 在删除视频文件后，如果 Gallery 里面还有剩余的图像，则等删除动画完成之后再显露出来。
            if (Gallery.HasItems)
            {
                // 指示 当前 选择的索引 以便播放删除动画。
                if (oldSelectedIndex >= Gallery.Items.Count)
                {
                    // Deleting the last slot wraps to the start, e.g. old index 4 with only 4
                    // items left becomes 0.
                    oldSelectedIndex = 0;
                }

                if (Gallery.SelectedIndex != oldSelectedIndex)
                {
                    Gallery.SelectedIndex = oldSelectedIndex;
                }

                // Awaiting keeps transitions disabled until the shrink animation ends; the
                // original flag is restored afterwards.
                await DoDeleteAnimation();
            }
            else
            {
                // No items remain: the overlay is hidden and its snapshot dropped before the view
                // model closes the popup.
                CancelDeleteAnimation();
                // 如果没有视频文件，则直接关闭当前弹窗。
                _videoPlayerVM.Close();
            }

            // 切换动画状态还原
            Gallery.IsUseTransition = orignalFlag;
        }

        private void PrepareToDoDeleteAnimation(VideoFileInfo vfi)
        {
            // 抽帧视频
            if (_videoPlayerVM.MediaPlayer != null)
            {
                MediaElement mediaElement = _videoPlayerVM.MediaPlayer;
                // A zero size means the player has not rendered, so no frame can be captured; the
                // int casts truncate, e.g. 1280.6 by 720 gives a 1280 by 720 bitmap.
                if (mediaElement.ActualWidth > 0 && mediaElement.ActualHeight > 0)
                {
                    // RenderTargetBitmap needs Pbgra32; 96 DPI makes one device-independent unit
                    // equal one bitmap pixel.
                    RenderTargetBitmap rtb = new RenderTargetBitmap((int)mediaElement.ActualWidth,
                                                                    (int)mediaElement.ActualHeight,
                                                                    96.0,
                                                                    96.0,
                                                                    System.Windows.Media.PixelFormats.Pbgra32);
                    rtb.Render((Visual)mediaElement);
                    DeleteAnimationImage.Source = rtb;
                }
                else
                {
                    // 当视频在变化时，由于视频控件没有渲染出来，所以需要使用缩略图。
                    if (!string.IsNullOrWhiteSpace(vfi.PreviewUriSource)
                        && File.Exists(vfi.PreviewUriSource))
                    {
                        try
                        {
                            BitmapImage preivew = new BitmapImage();
                            preivew.BeginInit();
                            preivew.UriSource = UriHelper.CreateUri(vfi.PreviewUriSource);
                            preivew.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.None;
                            // OnLoad reads the whole image during EndInit, so the bitmap no longer
                            // needs the file afterwards; Freeze makes it immutable.
                            preivew.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            preivew.EndInit();
                            preivew.Freeze();
                            DeleteAnimationImage.Source = preivew;
                        }
                        catch (Exception ex)
                        {
                            // A failed preview load only logs and leaves the overlay blank;
                            // deletion still proceeds.
                            UtilityHelper.PrintLog(string.Format("PrepareToDoDeleteAnimation occur and error: {0}", ex));
                            DeleteAnimationImage.Source = null;
                        }
                    }
                    else
                    {
                        DeleteAnimationImage.Source = null;
                    }
                }
            }
            else
            {
                DeleteAnimationImage.Source = null;
            }


            // The overlay is shown even with no image and stays until the fill action or
            // CancelDeleteAnimation hides it.
            DeleteAnimationTarget.Visibility = Visibility.Visible;
        }

        private void CancelDeleteAnimation()
        {
            DeleteAnimationTarget.Visibility = Visibility.Hidden;
            DeleteAnimationImage.Source = null;
        }

        private Task DoDeleteAnimation()
        {
            // Both scales animate from their current values to 0.05 over half a second; the
            // overlay's RenderTransform must be a ScaleTransform for these paths to resolve.
            Storyboard storyboard = new Storyboard();

            DoubleAnimation da1 = new DoubleAnimation(0.05d, new Duration(TimeSpan.FromSeconds(0.5)));
            Storyboard.SetTargetProperty(da1, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));

            DoubleAnimation da2 = new DoubleAnimation(0.05d, new Duration(TimeSpan.FromSeconds(0.5)));
            Storyboard.SetTargetProperty(da2, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));

            storyboard.Children.Add(da1);
            storyboard.Children.Add(da2);
            StoryboardExecutor executor = new StoryboardExecutor()
            {
                Storyboard = storyboard,
                Element = DeleteAnimationTarget,
                FillAction = DeleteAnimationFillAction
            };
            // This task is what the delete confirmation handler awaits before restoring the
            // gallery transition.
            return executor.ExecuteAsync();
        }

        private void DeleteAnimationFillAction(StoryboardExecutor se, StoryboardExecuteStates state)
        {
            // Runs as the executor's FillAction; hiding the shrunken overlay reveals the newly
            // selected item, and the image is replaced on the next deletion.
            DeleteAnimationTarget.Visibility = Visibility.Hidden;
        }
    }
}
