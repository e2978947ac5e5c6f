/*
 * Shows a game image that starts as a placeholder and is replaced by a bitmap loaded in the
 * background. Downloaded images are also saved as PNG files, so later requests for the same web
 * address read from disk. Setting GameImageUri, or the control becoming loaded, picks a source in
 * this order: a cached local file, then an http or https download, then the URI as a local path.
 * Each load stores its request and cancellation source in instance fields, and completion
 * callbacks drop results whose request is no longer current. The static cache map and the per-run
 * cache folder are shared by all instances, and non-hidden folders from earlier runs are deleted
 * when the type is first used.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Toolkit.Controls;
using Image = System.Windows.Controls.Image;

namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    public class GameStoreImage : Image
    {
        #region ---------- Static Member ----------

        /// <summary>
        /// Folder for this run's cached files: a subfolder of the base cache folder, named from the
        /// local time, to the second, at type initialization.
        /// </summary>
        private static readonly string _imageCacheDirectoryPath;
        private static readonly string _imageCacheBaseDirectoryPath;
        /// <summary>
        /// Maps a web image URI to the URI of its saved PNG file. It is held only in memory, so it
        /// starts empty each run, and it is a concurrent map because saves finish on the thread
        /// pool.
        /// </summary>
        private static ConcurrentDictionary<Uri, Uri> _imageCacheDictionary = new ConcurrentDictionary<Uri, Uri>();

        #endregion

        #region ---------- DependencyProperty ----------

        public static readonly DependencyProperty DefaultSourceProperty = DependencyProperty.Register("DefaultSource", typeof(ImageSource), typeof(GameStoreImage), new PropertyMetadata(null, DefaultSourceChanged));

        private static void DefaultSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var currentObj = (GameStoreImage)obj;
            currentObj.OnDefaultSourceChanged((ImageSource)e.OldValue, (ImageSource)e.NewValue);
        }

        /// <summary>
        /// Applies the new placeholder only while nothing is shown, so a loaded bitmap or an
        /// earlier placeholder is kept.
        /// </summary>
        protected virtual void OnDefaultSourceChanged(ImageSource oldValue, ImageSource newValue)
        {
            if (Source == null)
            {
                Source = newValue;
            }
        }

        public ImageSource DefaultSource
        {
            get { return (ImageSource)GetValue(DefaultSourceProperty); }
            set { SetValue(DefaultSourceProperty, value); }
        }

        public static readonly DependencyProperty GameImageUriProperty = DependencyProperty.Register("GameImageUri", typeof(Uri), typeof(GameStoreImage), new PropertyMetadata(null, GameImageUriChanged));

        private static void GameImageUriChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var currentObj = (GameStoreImage)obj;
            currentObj.OnGameImageUriChanged((Uri)e.OldValue, (Uri)e.NewValue);
        }

        /// <summary>
        /// Cancels the previous load first when IsAutoCancel is set, so its late result is not
        /// shown over the new image.
        /// </summary>
        protected virtual void OnGameImageUriChanged(Uri oldValue, Uri newValue)
        {
            if (IsAutoCancel)
            {
                CancelAsyncLoad();
            }

            if (newValue == null)
            {
                Source = DefaultSource;
                return;
            }

            // The placeholder shows while the new image loads.
            Source = DefaultSource;

            // A control that is not yet loaded starts nothing here; GameStoreImage_Loaded starts
            // the load later.
            if (IsLoaded)
            {
                // A cached copy wins over downloading. If the cached file is gone, the entry is
                // dropped and null comes back.
                var localUri = GetLocalCacheImageUri(newValue);
                if (localUri != null)
                {
                    AsyncLoadLocalImage(localUri);
                    return;
                }

                if (newValue.IsAbsoluteUri)
                {
                    if (newValue.Scheme == Uri.UriSchemeHttp || newValue.Scheme == Uri.UriSchemeHttps)
                    {
                        AsyncLoadNetImage(newValue);
                        return;
                    }
                }

                // Relative URIs, and absolute ones with other schemes such as file, are loaded as
                // local images and never cached.
                AsyncLoadLocalImage(newValue);
            }
        }

        public Uri GameImageUri
        {
            get { return (Uri)GetValue(GameImageUriProperty); }
            set { SetValue(GameImageUriProperty, value); }
        }

        /// <summary>
        /// Defaults to true: unloading the control or changing GameImageUri cancels the running
        /// load.
        /// </summary>
        public static readonly DependencyProperty IsAutoCancelProperty = DependencyProperty.Register("IsAutoCancel", typeof(bool), typeof(GameStoreImage), new FrameworkPropertyMetadata(true));
        public bool IsAutoCancel
        {
            get { return (bool)GetValue(IsAutoCancelProperty); }
            set { SetValue(IsAutoCancelProperty, value); }
        }

        #endregion

        /// <summary>
        /// Runs once per process before first use: ensures the base folder exists, starts deleting
        /// old run folders, then creates this run's folder.
        /// </summary>
        static GameStoreImage()
        {
            _imageCacheBaseDirectoryPath = Path.Combine(ConstantResource.ConfigDirectory, @"GameStore\ImageCache");
            _imageCacheDirectoryPath = Path.Combine(_imageCacheBaseDirectoryPath, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"));

            if (!Directory.Exists(_imageCacheBaseDirectoryPath))
            {
                Directory.CreateDirectory(_imageCacheBaseDirectoryPath);
            }

            // The folder list is read here, before the next line creates this run's folder, so the
            // background delete cannot remove it.
            ClearOldImageCache();

            Directory.CreateDirectory(_imageCacheDirectoryPath);
        }

        public GameStoreImage()
        {
            _loadManager = AsyncBitmapLoader.Default;
            Loaded += GameStoreImage_Loaded;
            Unloaded += GameStoreImage_Unloaded;
        }

        /// <summary>
        /// After a cancel the request fields are null and Source is still the placeholder, so a
        /// later Loaded event restarts the load.
        /// </summary>
        private void GameStoreImage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (IsAutoCancel)
            {
                CancelAsyncLoad();
            }
        }

        private void GameStoreImage_Loaded(object sender, RoutedEventArgs e)
        {
            var imageUri = GameImageUri;

            // Skips when an image other than the placeholder is already shown, when there is no
            // URI, or when a load is still running, e.g. after an unload with IsAutoCancel off.
            if (Source != DefaultSource || GameImageUri == null || _currentLoadRequest != null)
            {
                return;
            }

            // Same source order as OnGameImageUriChanged: cached file, then web download, then
            // local path.
            var localUri = GetLocalCacheImageUri(imageUri);
            if (localUri != null)
            {
                AsyncLoadLocalImage(localUri);
                return;
            }

            if (imageUri.IsAbsoluteUri)
            {
                if (imageUri.Scheme == Uri.UriSchemeHttp || imageUri.Scheme == Uri.UriSchemeHttps)
                {
                    AsyncLoadNetImage(imageUri);
                    return;
                }
            }

            AsyncLoadLocalImage(imageUri);
        }
        #region Public Method

        /// <summary>
        /// Returns the cached file URI for a web URI, or null when none is recorded or its file no
        /// longer exists. In the second case the stale entry is removed, so the next download can
        /// cache again.
        /// </summary>
        public static Uri GetLocalCacheImageUri(Uri netUri)
        {
            if (!_imageCacheDictionary.ContainsKey(netUri))
            {
                return null;
            }

            var localUri = _imageCacheDictionary[netUri];
            if (File.Exists(localUri.OriginalString))
            {
                return localUri;
            }

            _imageCacheDictionary.TryRemove(netUri, out localUri);
            return null;
        }

        #endregion

        #region Load

        /// <summary>
        /// Clearing both fields makes any late result of the cancelled request fail the
        /// current-request check in the completion handlers.
        /// </summary>
        private void CancelAsyncLoad()
        {
            if (_cancelLoadTokenSource != null && !_cancelLoadTokenSource.IsCancellationRequested)
            {
                try
                {
                    _cancelLoadTokenSource.Cancel();
                }
                catch (Exception ex)
                {
                    PrintLog($"[GameStore] GameStoreImage cancel download image failed: {ex}");
                }
                _currentLoadRequest = null;
                _cancelLoadTokenSource = null;
            }
        }

        /// <summary>
        /// The request being loaded for the current GameImageUri. Completion handlers compare by
        /// reference to ignore results of older requests.
        /// </summary>
        private AsyncBitmapRequest _currentLoadRequest;
        private CancellationTokenSource _cancelLoadTokenSource;
        private AsyncBitmapLoader _loadManager;

        private void AsyncLoadLocalImage(Uri localUri)
        {
            var request = new AsyncBitmapRequest
            {
                UriSource = localUri
            };
            _currentLoadRequest = request;
            _cancelLoadTokenSource = new CancellationTokenSource();
            // Local loads finish in OnLocalLoadCompleted, which does not cache, so local files are
            // never copied into the cache folder.
            _loadManager.LoadAsync(request, OnLocalLoadCompleted, _cancelLoadTokenSource.Token, null);
        }

        private void AsyncLoadNetImage(Uri netUri)
        {
            var request = new AsyncBitmapRequest
            {
                UriSource = netUri
            };
            _currentLoadRequest = request;
            _cancelLoadTokenSource = new CancellationTokenSource();
            _loadManager.LoadAsync(request, OnNetLoadCompleted, _cancelLoadTokenSource.Token, null);
        }

        private void OnNetLoadCompleted(AsyncBitmapResult result)
        {
            if (result == null || result.Request == null)
            {
                return;
            }

            // Caching happens before the current-request check, so a download that finishes after
            // the URI has changed is still saved for reuse.
            if (result.IsSuccessStatus && result.Request.UriSource != null && result.Bitmap != null)
            {
                CacheImage(result.Request.UriSource, result.Bitmap);
            }

            if (_currentLoadRequest != result.Request)
            {
                //selected changed
                return;
            }

            // A status other than success or Error is neither shown nor logged, and the
            // placeholder stays.
            if (result.IsSuccessStatus)
            {
                Source = result.Bitmap;
            }
            else if (result.Status == AsyncBitmapStatuses.Error)
            {
                PrintLog($@"GameStoreImage load image failed: {result.Request.UriSource}, {result.Description}, {result.Exception}");
            }
            // With the fields cleared, no load counts as running, which GameStoreImage_Loaded
            // checks.
            _currentLoadRequest = null;
            _cancelLoadTokenSource = null;
        }

        /// <summary>
        /// Same as OnNetLoadCompleted but without caching, since the image already came from a
        /// local source.
        /// </summary>
        private void OnLocalLoadCompleted(AsyncBitmapResult result)
        {
            if (result == null || result.Request == null)
            {
                return;
            }

            if (_currentLoadRequest != result.Request)
            {
                //selected changed
                return;
            }

            if (result.IsSuccessStatus)
            {
                Source = result.Bitmap;
            }
            else if (result.Status == AsyncBitmapStatuses.Error)
            {
                PrintLog($@"GameStoreImage load image failed: {result.Request.UriSource}, {result.Description}, {result.Exception}");
            }

            _currentLoadRequest = null;
            _cancelLoadTokenSource = null;
        }

        #endregion

        #region Cache

        /// <summary>
        /// Saves the bitmap on the thread pool and records its file only after the save succeeds.
        /// Until then GetLocalCacheImageUri still returns null, so another request for the same URI
        /// downloads again.
        /// </summary>
        public static void CacheImage(Uri netUri, BitmapImage bitmap)
        {
            if (netUri == null)
            {
                return;
            }

            // A URI already cached is not saved again. Two calls made before either save completes
            // each write a file, and AddOrUpdate keeps whichever finishes last.
            if (_imageCacheDictionary.ContainsKey(netUri))
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    // Recreates the run folder if it was removed after type initialization.
                    if (!Directory.Exists(_imageCacheDirectoryPath))
                    {
                        Directory.CreateDirectory(_imageCacheDirectoryPath);
                    }

                    // A new GUID name for each file keeps names unique whatever the URI text is.
                    var filePath = Path.Combine(_imageCacheDirectoryPath, Guid.NewGuid() + ".png");

                    SaveBitmap(bitmap, filePath);

                    var localUri = new Uri(filePath, UriKind.RelativeOrAbsolute);
                    _imageCacheDictionary.AddOrUpdate(netUri, localUri, (key, value) => localUri);
                }
                catch (Exception ex)
                {
                    PrintLog($"[GameStore] cache image failed: {ex}");
                }
            });
        }

        /// <summary>
        /// Encodes the bitmap as a single-frame PNG, overwriting any file already at the path.
        /// </summary>
        private static void SaveBitmap(BitmapImage bitmap, string path)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                encoder.Save(stream);
            }
        }
        /// <summary>
        /// Deletes each non-hidden subfolder of the base cache folder with all its contents on a
        /// background task. Failures are only logged, so startup continues.
        /// </summary>
        private static void ClearOldImageCache()
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(_imageCacheBaseDirectoryPath);
                if (!di.Exists)
                {
                    return;
                }
                var subDirs = di.GetDirectories(); //search under current dir
                Task.Run(() =>
                {
                    try
                    {
                        foreach (DirectoryInfo info in subDirs)
                        {
                            // Hidden folders are kept.
                            if ((info.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                            {
                                info.Delete(true);
                            }
                               
                        }
                    }
                    catch (Exception ex)
                    {
                        PrintLog($"[GameStore] clear old image chache failed: {ex}");
                    }
                });
            }
            catch (Exception e)
            {
                PrintLog($"[GameStore] clear old image chache failed: {e}");
            }
        }

        #endregion

        private static void PrintLog(string message)
        {
            UtilityHelper.PrintLog(message, null, true);
        }
    }
}
