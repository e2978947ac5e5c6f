/*
 * Code-behind for a modal screenshot gallery bound to a VMScreenshots view model. On load it
 * selects the starting gallery item and begins a download chain: each screenshot's full image is
 * requested one at a time, and each completion callback caches the bitmap and starts the next
 * request. When the gallery moves onto a Video item, a Chromium control is created in the new
 * visual root and pointed at the video source. When it moves off a Video, the browser in the old
 * root is removed and disposed. Unloading cancels the pending download, resets the chain's
 * position and disposes any browser still tracked in _lastBrowser.
 */
using Ixtelin.Evnelia.Model.Settings;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.View.GameStore.Controls;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.WPF.Library.MVVM;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary>
    /// Interaction logic for ScreenShotsView.xaml
    /// </summary>
    public partial class ScreenshotsView : UserControl
    {
        /// <summary>
        /// 当前打开的Browser实例
        /// </summary>
        private Chromium _lastBrowser;

        /// <summary>
        /// 已下载截图的数量
        /// </summary>
        private int _downloadedScreenshotCount;

        /// <summary>
        /// 异步下载图片时的token取消处理类
        /// </summary>
        private CancellationTokenSource _downloadCancellationTokenSource;

        /// <summary>
        /// 当前绑定的截图资源
        /// </summary>
        private object _selectedItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenshotsView"/> class.
        /// </summary>
        public ScreenshotsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 关闭图片
        /// </summary>
        /// <param name="sender">事件按钮</param>
        /// <param name="e">鼠标事件参数</param>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not a VMScreenshots, the click does nothing; otherwise the
            // main window view model closes this view model's modal window.
            var vm = this.DataContext as VMScreenshots;
            if (vm != null)
            {
                ViewModelLocator.MainWindowVM.CloseModalWindow(vm);
            }
        }

        /// <summary>
        /// 截图Gallery加载后，开始下载大图HD和默认滚动至指定图片位置
        /// </summary>
        /// <param name="sender">事件按钮</param>
        /// <param name="e">路由事件参数</param>
        private void OnScreenshotsLoaded(object sender, RoutedEventArgs e)
        {
            VMScreenshots vm = this.DataContext as VMScreenshots;
            if (vm == null)
            {
                return;
            }

            Game game = vm.Game;

            if (game == null)
            {
                return;
            }

            if (game.Screenshots == null)
            {
                return;
            }

            // The selection is posted to the UI synchronization context, so it runs after this
            // Loaded handler returns. Transitions are switched off around it so the jump to the
            // starting item is not animated, and the previous setting is restored afterwards.
            Task.Factory.StartNew(
                () =>
                {
                    bool prevUseTransition = this.Gallery.IsUseTransition;
                    this.Gallery.IsUseTransition = false;
                    if (vm.DefaultSelectedValue != null)
                    {
                        this.Gallery.SelectedValue = vm.DefaultSelectedValue;
                    }
                    else
                    {
                        // With no default value, the gallery starts at the first item.
                        this.Gallery.SelectedIndex = 0;
                    }

                    this.Gallery.IsUseTransition = prevUseTransition;
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
            // The download chain starts right away and does not wait for the queued selection.
            DownloadImage();
        }

        /// <summary>
        /// 截图控件卸载时，取消下载图片并释放浏览器资源控件
        /// </summary>
        /// <param name="sender">事件按钮</param>
        /// <param name="e">路由事件参数</param>
        private void OnScreenshotsUnloaded(object sender, RoutedEventArgs e)
        {
            // A source that was already cancelled is not cancelled again. After this step the
            // field is dropped, so a late callback cannot reach the old source through it.
            if (_downloadCancellationTokenSource != null && !_downloadCancellationTokenSource.IsCancellationRequested)
            {
                _downloadCancellationTokenSource.Cancel();
            }

            _downloadCancellationTokenSource = null;
            // Resetting the position means a later load restarts from the first screenshot. Images
            // that are already cached are skipped quickly.
            _downloadedScreenshotCount = 0;

            try
            {
                if (_lastBrowser != null)
                {
                    // Disposal errors are logged and not rethrown, so unloading always completes.
                    _lastBrowser.Browser.Dispose();
                    _lastBrowser = null;
                }
            }
            catch (Exception e1)
            {
                PrintLog(string.Format("[GameStore] OnScreenshotsUnloaded dispose browser error: {0}", e1.Message));
            }
        }

        /// <summary>
        /// 异步顺序下载图片，依次进行请求直到缓存所有图片
        /// </summary>
        private void DownloadImage()
        {
            // The completion callback re-enters this method, so this check is what ends the chain
            // once the view has been unloaded.
            if (!this.IsLoaded)
            {
                return;
            }

            VMScreenshots vm = this.DataContext as VMScreenshots;
            if (vm == null || vm.Game == null || vm.Game.Screenshots == null)
            {
                return;
            }

            // The chain ends when the position reaches the list length. For example, with 3
            // screenshots it stops once the count is 3.
            if (vm.Game.Screenshots.Count <= _downloadedScreenshotCount)
            {
                return;
            }

            var imageUri = vm.Game.Screenshots[_downloadedScreenshotCount].FullImageUri;
            // The position advances before the request is made, so a failed download is not
            // retried. The callback simply moves on to the next screenshot.
            _downloadedScreenshotCount++;
            // A null URI or an image that is already cached is skipped by recursing straight away.
            // A run of skipped items therefore adds one stack frame per item.
            if (imageUri == null || GameStoreImage.GetLocalCacheImageUri(imageUri) != null)
            {
                DownloadImage();
                return;
            }

            AsyncBitmapRequest bitmapRequest = new AsyncBitmapRequest
            {
                UriSource = imageUri
            };

            // A fresh source is created for each request and only the latest is kept, which is the
            // one unload cancels.
            _downloadCancellationTokenSource = new CancellationTokenSource();
            AsyncBitmapLoader.Default.LoadAsync(bitmapRequest, DownloadImageCallback, _downloadCancellationTokenSource.Token, null);
        }
 
        /// <summary>
        /// 异步下载图片完成回调
        /// </summary>
        /// <param name="obj">异步下载结果信息</param>
        private void DownloadImageCallback(AsyncBitmapResult obj)
        {
            // The bitmap is cached only on a successful result with a request, a URI and a bitmap.
            // In every other case the chain just continues.
            if (obj.IsSuccessStatus && obj.Request != null
                && obj.Request.UriSource != null
                && obj.Bitmap != null)
            {
                GameStoreImage.CacheImage(obj.Request.UriSource, obj.Bitmap);
            }

            // Starts the next request; this call is what keeps the chain moving.
            DownloadImage();
        }

        /// <summary>
        /// 打印日志信息
        /// </summary>
        /// <param name="message">日志文本</param>
        private void PrintLog(string message)
        {
            UtilityHelper.PrintLog(message);
        }

        #region Gallery Event Handler

        /// <summary>
        /// 将Gallery中已选择资源引用赋值
        /// </summary>
        /// <param name="sender">Gallery控件</param>
        /// <param name="e">Gallery事件参数</param>
        private void Gallery_SetSelectedContent(object sender, GallerySetSelectedContentArgs e)
        {
            // Records the latest selection. The transition-completed handler compares against it
            // to tell whether a finished transition is still current.
            _selectedItem = e.SelectedValue;
        }

        /// <summary>
        /// 关闭最近打开的Browser实例
        /// </summary>
        /// <param name="sender">Gallery控件</param>
        /// <param name="e">Gallery资源变化事件参数</param>
        private void OnSelectedValueHostContentChanging(object sender, TransitionContentChangingArgs e)
        {
            // Only Video content hosts a browser, so other old content needs no cleanup.
            if (e.OldContent is Video == false)
            {
                return;
            }

            Panel visual = e.OldVisualRoot as Panel;

            if (visual == null)
            {
                return;
            }

            try
            {
                if (visual.Children.Count > 0)
                {
                    // The browser is expected as the panel's first child. The panel is cleared
                    // before disposal so the control is detached first.
                    Chromium chromium = visual.Children[0] as Chromium;
                    visual.Children.Clear();

                    if (chromium != null)
                    {
                        // Clearing the shared reference stops the unload handler from disposing
                        // the same browser a second time.
                        if (_lastBrowser == chromium)
                        {
                            _lastBrowser = null;
                        }

                        chromium.Browser.Dispose();
                    }
                }
            }
            catch (Exception e1)
            {
                PrintLog(string.Format("[GameStore] OnSelectedValueHostContentChanging error: {0}", e1.Message));
            }
        }

        /// <summary>
        /// 动态创建新的Browser并加载视频页面
        /// </summary>
        /// <param name="sender">Gallery控件</param>
        /// <param name="e">Gallery资源变化事件参数</param>
        private async void OnSelectedValueHostContentTransitionCompleted(object sender, TransitionContentChangedArgs e)
        {
            Video video = e.newContent as Video;
            if (video == null)
            {
                return;
            }

            Panel root = e.NewVisualRoot as Panel;

            if (root == null)
            {
                return;
            }

            // Awaiting yields once, and the selection may change meanwhile. If the transitioned
            // content is no longer the selected item, no browser is created.
            await Task.Delay(1);

            if (_selectedItem == null || e.newContent != _selectedItem)
            {
                return;
            }

            if (video.SourceUri != null)
            {
                try
                {
                    // _lastBrowser is overwritten here, so it tracks only the most recently
                    // created browser.
                    _lastBrowser = new Chromium();
                    var url = video.SourceUri.OriginalString ?? string.Empty;
                    _lastBrowser.Browser.Address = url;
                    root.Children.Add(_lastBrowser);
                }
                catch (Exception e1)
                {
                    PrintLog(string.Format("[GameStore] OnSelectedValueHostContentTransitionCompleted error: {0}", e1.Message));
                }
            }
        }
        #endregion


        /// <summary>
        /// 点击图片最外层Grid控件SceneScreenshotOuter时，关闭Screenshots控件
        /// </summary>
        /// <param name="sender">Grid控件</param>
        /// <param name="e">鼠标事件参数</param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the outer grid closes the view through the same path as the close button.
            CloseClick(null, null);
        }


        /// <summary>
        /// Gallery的父Grid控件阻止冒泡事件
        /// </summary>
        /// <param name="sender">Gallery父Grid控件</param>
        /// <param name="e">鼠标事件参数</param>
        private void Gallery_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling further, so a click on the gallery
            // does not reach an enclosing handler such as Grid_MouseDown that closes the view.
            e.Handled = true;
        }
    }
}
