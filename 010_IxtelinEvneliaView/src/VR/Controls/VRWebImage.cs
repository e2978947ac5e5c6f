/*
 * A web image control that caches downloaded images as PNG files on disk and reuses them for the
 * rest of the process. The static constructor creates a cache folder for this run, named from the
 * start time, under a base folder. It then starts deleting folders left by earlier runs in the
 * background. CallLoadBitmapMethod chooses between a local file, a cached copy and a download.
 * OnWebBitmapLoaded writes each download to the cache and records its path in a shared dictionary
 * keyed by URL. A template part is made visible only while Status is LoadFailed.
 */
namespace Ixtelin.Evnelia.View.VR.Controls
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.Evnelia.Toolkit;
    using Ixtelin.Evnelia.Toolkit.Controls;

    /// <summary>
    /// 缓存图像的WebImage控件
    /// </summary>
    [TemplatePart(Name = PART_NoImageTipName, Type = typeof(FrameworkElement))]
    public class VRWebImage : WebImage
    {
        /// <summary>
        /// 未找到图像提示块的模板名称
        /// </summary>
        public const string PART_NoImageTipName = "PART_NoImageTip";

        /// <summary>
        /// 图像缓存的文件夹路径
        /// </summary>
        private static readonly string _imageCacheDirectoryPath = null;

        /// <summary>
        /// 图像缓存的基础文件夹路径
        /// </summary>
        private static readonly string _imageCacheBaseDirectoryPath = null;

        /// <summary>
        /// 图像缓存记录
        /// </summary>
        private static ConcurrentDictionary<string, string> _imageCacheDictionary = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 未找到图像提示块
        /// </summary>
        private FrameworkElement _noImageTip = null;

        #region 依赖属性

        public static readonly DependencyProperty DefaultBitmapProperty = DependencyProperty.Register(
            "DefaultBitmap",
            typeof(ImageSource),
            typeof(VRWebImage),
            new PropertyMetadata(null));

        /// <summary>
        /// 默认图
        /// </summary>
        public ImageSource DefaultBitmap
        {
            get { return (ImageSource)GetValue(DefaultBitmapProperty); }
            set { SetValue(DefaultBitmapProperty, value); }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 静态构造函数，初始化一些静态数据
        /// </summary>
        static VRWebImage()
        {
            // Makes instances pick up the default style keyed by VRWebImage, which is where the
            // PART_NoImageTip template part comes from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VRWebImage), new FrameworkPropertyMetadata(typeof(VRWebImage)));
            _imageCacheBaseDirectoryPath = Path.Combine(ConstantResource.ConfigDirectory, @"VR\ImageCache");
            // The name is the start time down to the second in year_month_day_hour_minute_second
            // form, so each process run writes into its own folder.
            _imageCacheDirectoryPath = Path.Combine(_imageCacheBaseDirectoryPath, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"));

            if (!Directory.Exists(_imageCacheBaseDirectoryPath))
            {
                Directory.CreateDirectory(_imageCacheBaseDirectoryPath);
            }

            // CreateDirectory does nothing if the folder already exists, so this call needs no
            // existence check.
            Directory.CreateDirectory(_imageCacheDirectoryPath);

            // Runs after the current folder exists, and that folder is excluded from deletion. The
            // call returns at its first await, so type initialization does not wait for the
            // deletion to finish.
            ClearOldImageCache();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public VRWebImage()
        {
            Loaded += VRWebImage_Loaded;
        }

        #endregion

        #region Override方法

        /// <summary>
        /// 应用内ControlTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Null when the template has no such part, and ExecuteNoImageTipAnimation then returns
            // without effect.
            this._noImageTip = base.GetTemplateChild(PART_NoImageTipName) as FrameworkElement;
        }

        /// <summary>
        /// 状态改变时
        /// </summary>
        /// <param name="oldValue">先前的状态</param>
        /// <param name="newValue">新的状态</param>
        protected override void OnStatusChanged(WebImageStatuses oldValue, WebImageStatuses newValue)
        {
            base.OnStatusChanged(oldValue, newValue);

            // Before the control is loaded, VRWebImage_Loaded applies the tip state instead.
            if (IsLoaded)
            {
                this.ExecuteNoImageTipAnimation();
            }
        }

        /// <summary>
        /// 调用加载图像方法
        /// </summary>
        /// <param name="url">绝对或者相对Url路径</param>
        protected override void CallLoadBitmapMethod(string url)
        {
            Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
            // Relative URLs and file URIs load straight from disk, bypassing WPF's in-memory image
            // cache. Only remote URLs go through the disk cache.
            if (!uri.IsAbsoluteUri || uri.Scheme == Uri.UriSchemeFile)
            {
                LoadLocalBitmap(url, BitmapCreateOptions.IgnoreImageCache);
                return;
            }

            if (_imageCacheDictionary.ContainsKey(url))
            {
                // A cached file is never rewritten under the same name, because every save uses a
                // new GUID name, so the default cache options are used here.
                LoadLocalBitmap(_imageCacheDictionary[url], BitmapCreateOptions.None);
                return;
            }

            LoadWebBitmap(url);
        }

        protected override void OnWebBitmapLoaded(string url, BitmapImage bitmap)
        {
            // Each successful download is handed to CacheImage, which skips URLs that are already
            // recorded.
            CacheImage(url, bitmap);
        }

        #endregion

        #region 事件调用方法

        /// <summary>
        /// 窗口加载完毕事件
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="e">事件参数</param>
        private void VRWebImage_Loaded(object sender, RoutedEventArgs e)
        {
            this.ExecuteNoImageTipAnimation();
        }
        #endregion

        #region 逻辑方法

        /// <summary>
        /// 执行未加载图像的提示动画
        /// </summary>
        private void ExecuteNoImageTipAnimation()
        {
            if (this._noImageTip == null)
            {
                return;
            }

            // Uses Opacity rather than Visibility, so the tip keeps its layout space in every
            // status.
            if (this.Status == WebImageStatuses.LoadFailed)
            {
                this._noImageTip.Opacity = 1;
            }
            else
            {
                this._noImageTip.Opacity = 0;
            }
        }

        /// <summary>
        /// 缓存图像
        /// </summary>
        /// <param name="url">图像的URL</param>
        /// <param name="bitmap">图像BitmapSource强制类型为BitmapImage</param>
        public static async void CacheImage(string url, BitmapImage bitmap)
        {
            // Concurrent calls for one URL can both pass this check, and AddOrUpdate then keeps
            // whichever path is stored last.
            if (_imageCacheDictionary.ContainsKey(url))
            {
                return;
            }

            try
            {
                await Task.Run(() =>
                {
                    // Recreates the run folder if it was removed after startup.
                    if (!Directory.Exists(_imageCacheDirectoryPath))
                    {
                        Directory.CreateDirectory(_imageCacheDirectoryPath);
                    }

                    // A GUID file name keeps entries distinct regardless of which characters the
                    // URL contains.
                    string filePath = Path.Combine(_imageCacheDirectoryPath, Guid.NewGuid().ToString() + ".png");

                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));

                    using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        encoder.Save(fs);
                    }

                    // The path is recorded only after the file has been written and closed, so a
                    // lookup never returns a partly written file.
                    _imageCacheDictionary.AddOrUpdate(url, filePath, (key, value) => { return filePath; });
                });
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the URL stays unrecorded, so a later load
                // downloads it again.
                Ixtelin.Evnelia.Toolkit.Controls.WebImage.PrintLog(string.Format("[VR] cache image failed: {0}", ex));
            }
        }

        /// <summary>
        /// 清理旧的图像缓存
        /// </summary>
        private static async void ClearOldImageCache()
        {
            try
            {
                // Exceptions from the worker task surface at this await and are caught below,
                // since an async void method has no caller to observe them.
                await Task.Run(() =>
                {
                    DirectoryInfo directory = new DirectoryInfo(_imageCacheBaseDirectoryPath);

                    if (!directory.Exists)
                    {
                        return;
                    }

                    foreach (DirectoryInfo subDir in directory.GetDirectories())
                    {
                        // Hidden folders and the current run's folder are kept. Every other
                        // subfolder is deleted together with its files. For example, with folders
                        // from two earlier runs plus this one, the two earlier folders are
                        // removed.
                        if ((subDir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden &&
                            _imageCacheDirectoryPath != subDir.FullName)
                        {
                            subDir.Delete(true);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Deletion stops at the first folder that fails, and any folders not yet deleted
                // remain until a later run.
                Ixtelin.Evnelia.Toolkit.Controls.WebImage.PrintLog(string.Format("[VR] clear old image chache failed: {0}", ex));
            }
        }
        #endregion
    }
}
