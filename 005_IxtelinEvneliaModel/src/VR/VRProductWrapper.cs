/*
 * Wraps a VRProduct and holds what the UI needs to install, update, cancel and show that product.
 * Path properties derive every on-disk location from Library and from the model's
 * LibraryContentFolderName, RootName and Package. PrepareInstallation or PrepareUpdating fills the
 * download URL, cover URL and dependency wrappers from a Product. A download loop then feeds the
 * byte counters and DownloadSpeed, and calls UpdateDownloadState to fold in the dependencies. Work
 * is cancelled through a token source and a reset event that are created, signalled and disposed
 * together.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Media.Imaging;
    using Ixtelin.VR;
    using Ixtelin.WPF.Library.Helper;

    public class VRProductWrapper : VRModelWrapper
    {
        public const string DownloadUrlPropertyName = "DownloadUrl";
        private string _downloadUrl = null;
        public const string CoverUrlPropertyName = "CoverUrl";
        private string _coverUrl = null;
        public const string LibraryPropertyName = "Library";
        private VRLibraryWrapper _library = null;
        public const string NewVersionProductPropertyName = "NewVersionProduct";
        private VRProductWrapper _newVersionProduct = null;
        public const string RequiredDependenciesPropertyName = "RequiredDependencies";
        private List<VRDependencyWrapper> _requiredDependencies = null;
        /// <summary>
        /// ProductTotalBytes and ProductDownloadedBytes cover the main package alone. TotalBytes
        /// and DownloadedBytes further down hold the combined figures that UpdateDownloadState
        /// computes.
        /// </summary>
        public const string ProductTotalBytesPropertyName = "ProductTotalBytes";
        private long _productTotalBytes = 0L;
        public const string ProductDownloadedBytesPropertyName = "ProductDownloadedBytes";
        private long _productDownloadedBytes = 0L;
        public const string TotalDownloadItemCountPropertyName = "TotalDownloadItemCount";
        private int _totalDownloadItemCount = 0;
        public const string CurrentDownloadItemIndexPropertyName = "CurrentDownloadItemIndex";
        private int _currentDownloadItemIndex = 0;
        public const string CurrentDownloadItemNamePropertyName = "CurrentDownloadItemName";
        private string _currentDownloadItemName = null;
        public const string TotalBytesPropertyName = "TotalBytes";
        private long _totalBytes = 0L;
        public const string DownloadedBytesPropertyName = "DownloadedBytes";
        private long _downloadedBytes = 0L;
        public const string DownloadProgressPropertyName = "DownloadProgress";
        private int _downloadProgress = 0;
        public const string RemainingSecondsPropertyName = "RemainingSeconds";
        private long _remainingSeconds = 0L;
        /// <summary>
        /// Bytes per second as used by UpdateDownloadState; zero means unknown and leaves
        /// RemainingSeconds at zero.
        /// </summary>
        private double _downloadSpeed = 0;
        public const string TotalInstallItemCountPropertyName = "TotalInstallItemCount";
        private int _totalInstallItemCount = 0;
        public const string CurrentInstallItemIndexPropertyName = "CurrentInstallItemIndex";
        private int _currentInstallItemIndex = 0;
        public const string CurrentInstallItemNamePropertyName = "CurrentInstallItemName";
        private string _currentInstallItemName = null;
        /// <summary>
        /// The token source and the event form one cancellation pair that ResetCancellationSource
        /// creates, Cancel signals and DisposeCancellationSource releases.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = null;
        private ManualResetEvent _cancellationEvent = null;
        private VRProductWrapperRequests _request = VRProductWrapperRequests.None;

        public const string StatusPropertyName = "Status";
        private VRProductWrapperStatuses _status = VRProductWrapperStatuses.Normal;

        public const string IsCheckingPropertyName = "IsChecking";
        private bool _isChecking = false;


        public const string IsCoverDownloadingPropertyName = "IsCoverDownloading";
        private bool _isCoverDownloading = false;

        public const string CanUpdatePropertyName = "CanUpdate";
        private bool _canUpdate = false;

        /// <summary>
        /// Casts the base model with as, so this returns null if the base holds something other
        /// than a VRProduct. The path properties below would then throw.
        /// </summary>
        public VRProduct Model
        {
            get { return base.Model as VRProduct; }
            set { base.Model = value; }
        }

        /// <summary>
        /// The setter returns early on an equal value, so NotifyPropertyChanged runs only on a real
        /// change. The other notifying properties in this class use the same pattern.
        /// </summary>
        public string DownloadUrl
        {
            get { return _downloadUrl; }
            set
            {
                if (_downloadUrl == value)
                {
                    return;
                }

                _downloadUrl = value;
                NotifyPropertyChanged(DownloadUrlPropertyName);
            }
        }

        public string CoverUrl
        {
            get { return _coverUrl; }
            set
            {
                if (_coverUrl == value)
                {
                    return;
                }

                _coverUrl = value;
                NotifyPropertyChanged(CoverUrlPropertyName);
            }
        }

        public VRLibraryWrapper Library
        {
            get { return _library; }
            set
            {
                if (_library == value)
                {
                    return;
                }

                _library = value;
                NotifyPropertyChanged(LibraryPropertyName);
            }
        }

        public VRProductWrapper NewVersionProduct
        {
            get { return _newVersionProduct; }
            set
            {
                if (_newVersionProduct == value)
                {
                    return;
                }

                _newVersionProduct = value;
                NotifyPropertyChanged(NewVersionProductPropertyName);
            }
        }

        public List<VRDependencyWrapper> RequiredDependencies
        {
            get { return _requiredDependencies; }
            set
            {
                if (_requiredDependencies == value)
                {
                    return;
                }

                _requiredDependencies = value;
                NotifyPropertyChanged(RequiredDependenciesPropertyName);
            }
        }

        /// <summary>
        /// Dereferences Library and Model.Package, so both must be set. For example, RootName
        /// "Game" and version "1.2" give "Game_1.2.tmp" in ProductDownloadingPath.
        /// </summary>
        public string PackageTmpPath
        {
            get
            {
                return global::System.IO.Path.Combine(Library.ProductDownloadingPath, string.Format("{0}_{1}.tmp", Model.RootName, Model.Package.Version));
            }
        }

        /// <summary>
        /// The extension follows the package format: Zip gives ".zip", and every other format gives
        /// ".exe". Both names sit beside the .tmp file under ProductDownloadingPath.
        /// </summary>
        public string PackagePath
        {
            get
            {
                VRPackage package = Model.Package;

                if (package.Format == ProductPackageFormats.Zip)
                {
                    return global::System.IO.Path.Combine(Library.ProductDownloadingPath, string.Format("{0}_{1}.zip", Model.RootName, package.Version));
                }

                return global::System.IO.Path.Combine(Library.ProductDownloadingPath, string.Format("{0}_{1}.exe", Model.RootName, package.Version));
            }
        }

        /// <summary>
        /// The product folder is Library.ContentPath\LibraryContentFolderName\RootName.
        /// DeleteDirectory removes it with everything below it.
        /// </summary>
        public string RootPath
        {
            get
            {
                return global::System.IO.Path.Combine(Library.ContentPath, Model.LibraryContentFolderName, string.Format("{0}", Model.RootName));
            }
        }

        /// <summary>
        /// The format string contains a backslash literal, so the result is Windows-style:
        /// ...\RootName\Content.
        /// </summary>
        public string ContentPath
        {
            get
            {
                return global::System.IO.Path.Combine(Library.ContentPath, Model.LibraryContentFolderName, string.Format("{0}\\Content", Model.RootName));
            }
        }

        public string CoverDirectoryPath
        {
            get
            {
                return global::System.IO.Path.Combine(Library.ContentPath, Model.LibraryContentFolderName, string.Format("{0}\\Covers", Model.RootName));
            }
        }

        /// <summary>
        /// The cover image file that IsCoverDownloaded and LoadLocalCoverAsync look for.
        /// </summary>
        public string CoverPath
        {
            get
            {
                return global::System.IO.Path.Combine(Library.ContentPath, Model.LibraryContentFolderName, string.Format("{0}\\Covers\\big.png", Model.RootName));
            }
        }

        /// <summary>
        /// Package.LauncherPath is combined under ContentPath. If it is rooted, Path.Combine
        /// returns it unchanged and ignores the earlier parts.
        /// </summary>
        public string LauncherPath
        {
            get
            {
                return global::System.IO.Path.Combine(Library.ContentPath, Model.LibraryContentFolderName, string.Format("{0}\\Content", Model.RootName), Model.Package.LauncherPath);
            }
        }

        public string UninstallerPath
        {
            get
            {
                return global::System.IO.Path.Combine(Library.ContentPath, Model.LibraryContentFolderName, string.Format("{0}\\Content", Model.RootName), Model.Package.UninstallerPath);
            }
        }

        public long ProductTotalBytes
        {
            get { return _productTotalBytes; }
            set
            {
                if (_productTotalBytes == value)
                {
                    return;
                }

                _productTotalBytes = value;
                NotifyPropertyChanged(ProductTotalBytesPropertyName);
            }
        }

        public long ProductDownloadedBytes
        {
            get { return _productDownloadedBytes; }
            set
            {
                if (_productDownloadedBytes == value)
                {
                    return;
                }

                _productDownloadedBytes = value;
                NotifyPropertyChanged(ProductDownloadedBytesPropertyName);
            }
        }

        public int TotalDownloadItemCount
        {
            get { return _totalDownloadItemCount; }
            set
            {
                if (_totalDownloadItemCount == value)
                {
                    return;
                }

                _totalDownloadItemCount = value;
                NotifyPropertyChanged(TotalDownloadItemCountPropertyName);
            }
        }

        public int CurrentDownloadItemIndex
        {
            get { return _currentDownloadItemIndex; }
            set
            {
                if (_currentDownloadItemIndex == value)
                {
                    return;
                }

                _currentDownloadItemIndex = value;
                NotifyPropertyChanged(CurrentDownloadItemIndexPropertyName);
            }
        }

        public string CurrentDownloadItemName
        {
            get { return _currentDownloadItemName; }
            set
            {
                if (_currentDownloadItemName == value)
                {
                    return;
                }

                _currentDownloadItemName = value;
                NotifyPropertyChanged(CurrentDownloadItemNamePropertyName);
            }
        }

        public long TotalBytes
        {
            get { return _totalBytes; }
            set
            {
                if (_totalBytes == value)
                {
                    return;
                }

                _totalBytes = value;
                NotifyPropertyChanged(TotalBytesPropertyName);
            }
        }

        public long DownloadedBytes
        {
            get { return _downloadedBytes; }
            set
            {
                if (_downloadedBytes == value)
                {
                    return;
                }

                _downloadedBytes = value;
                NotifyPropertyChanged(DownloadedBytesPropertyName);
            }
        }

        public int DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                if (_downloadProgress == value)
                {
                    return;
                }

                _downloadProgress = value;
                NotifyPropertyChanged(DownloadProgressPropertyName);
            }
        }

        public long RemainingSeconds
        {
            get { return _remainingSeconds; }
            set
            {
                if (_remainingSeconds == value)
                {
                    return;
                }

                _remainingSeconds = value;
                NotifyPropertyChanged(RemainingSecondsPropertyName);
            }
        }

        /// <summary>
        /// Set without change notification, so the UI does not rebind on every speed sample. It
        /// only takes effect through UpdateDownloadState.
        /// </summary>
        public double DownloadSpeed
        {
            get { return _downloadSpeed; }
            set
            {
                _downloadSpeed = value;
            }
        }

        public int TotalInstallItemCount
        {
            get { return _totalInstallItemCount; }
            set
            {
                if (_totalInstallItemCount == value)
                {
                    return;
                }

                _totalInstallItemCount = value;
                NotifyPropertyChanged(TotalInstallItemCountPropertyName);
            }
        }

        public int CurrentInstallItemIndex
        {
            get { return _currentInstallItemIndex; }
            set
            {
                if (_currentInstallItemIndex == value)
                {
                    return;
                }

                _currentInstallItemIndex = value;
                NotifyPropertyChanged(CurrentInstallItemIndexPropertyName);
            }
        }

        public string CurrentInstallItemName
        {
            get { return _currentInstallItemName; }
            set
            {
                if (_currentInstallItemName == value)
                {
                    return;
                }

                _currentInstallItemName = value;
                NotifyPropertyChanged(CurrentInstallItemNamePropertyName);
            }
        }

        /// <summary>
        /// Plain accessors with no notification; ResetCancellationSource is the usual way these get
        /// values.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource
        {
            get { return _cancellationTokenSource; }
            set
            {
                _cancellationTokenSource = value;
            }
        }

        public ManualResetEvent CancellationEvent
        {
            get { return _cancellationEvent; }
            set
            {
                _cancellationEvent = value;
            }
        }

        /// <summary>
        /// Stored without notification; this class never reads it itself.
        /// </summary>
        public VRProductWrapperRequests Request
        {
            get { return _request; }
            set
            {
                _request = value;
            }
        }

        public VRProductWrapperStatuses Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                NotifyPropertyChanged(StatusPropertyName);
            }
        }

        public bool IsChecking
        {
            get { return _isChecking; }
            set
            {
                if (_isChecking == value)
                {
                    return;
                }

                _isChecking = value;
                NotifyPropertyChanged(IsCheckingPropertyName);
            }
        }

        /// <summary>
        /// Reflects the persisted model status, not the wrapper's transient Status.
        /// </summary>
        public bool IsInstalled
        {
            get { return Model.Status == VRProductStatuses.Installed; }
        }

        /// <summary>
        /// Checks the file on disk each time it is read, so a missing launcher shows up even if the
        /// model says Installed.
        /// </summary>
        public bool IsFileExist
        {
            get { return File.Exists(LauncherPath); }
        }

        /// <summary>
        /// True only for an installed product whose wrapper is not busy: Normal, or after a failed
        /// or stopped update. An install failure, or any waiting or running state, gives false.
        /// </summary>
        public bool CanExecute
        {
            get 
            {
                if (Model.Status == VRProductStatuses.Installed)
                {
                    if (_status == VRProductWrapperStatuses.Normal ||
                        _status == VRProductWrapperStatuses.UpdateFailed ||
                        _status == VRProductWrapperStatuses.UpdateStoped)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsInstallWaiting
        {
            get { return _status == VRProductWrapperStatuses.InstallWating; }
        }

        /// <summary>
        /// Covers the three active install phases; InstallWating is reported separately by
        /// IsInstallWaiting.
        /// </summary>
        public bool IsInstalling
        {
            get
            {
                if (_status == VRProductWrapperStatuses.InstallDownloading ||
                    _status == VRProductWrapperStatuses.Installing ||
                    _status == VRProductWrapperStatuses.InstallPreparing)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Set by PrepareInstallation. A null or empty DownloadUrl means installation has not been
        /// prepared.
        /// </summary>
        public bool IsInstallationPrepared
        {
            get { return !string.IsNullOrEmpty(_downloadUrl); }
        }

        public bool IsUpdateWaiting
        {
            get { return _status == VRProductWrapperStatuses.UpdateWating; }
        }

        public bool IsUpdating
        {
            get
            {
                if (_status == VRProductWrapperStatuses.UpdateDownloading ||
                    _status == VRProductWrapperStatuses.UpdatePreparing ||
                    _status == VRProductWrapperStatuses.Updating)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// PrepareUpdating sets _newVersionProduct, which makes this true.
        /// </summary>
        public bool IsUpdatingPrepared
        {
            get { return _newVersionProduct != null; }
        }

        /// <summary>
        /// Idle means Normal or either failure state. UpdateStoped is not included here, although
        /// CanExecute accepts it.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                return _status == VRProductWrapperStatuses.Normal ||
                        _status == VRProductWrapperStatuses.InstallFailed ||
                        _status == VRProductWrapperStatuses.UpdateFailed;
            }
        }

        public bool IsCoverDownloading
        {
            get { return _isCoverDownloading; }
            set
            {
                if (_isCoverDownloading == value)
                {
                    return;
                }

                _isCoverDownloading = value;
                NotifyPropertyChanged(IsCoverDownloadingPropertyName);
            }
        }

        public bool CanUpdate
        {
            get { return _canUpdate; }
            set
            {
                if (_canUpdate == value)
                {
                    return;
                }

                _canUpdate = value;
                NotifyPropertyChanged(CanUpdatePropertyName);
            }
        }

        /// <summary>
        /// The product is handed to the base wrapper, which the Model property later reads back.
        /// </summary>
        public VRProductWrapper(VRProduct content)
            : base(content)
        {

        }

        /// <summary>
        /// A cover still marked as downloading counts as absent, so a partially written file is not
        /// loaded.
        /// </summary>
        public bool IsCoverDownloaded()
        {
            string path = CoverPath;

            if (_isCoverDownloading)
            {
                return false;
            }

            if (File.Exists(path))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds each dependency's counters to the product's own and derives percentage and time
        /// left. Example: product 800/200 bytes and one dependency 200/100 give 1000 total and 300
        /// downloaded, so progress is 30. At 70 bytes per second, 700 remaining bytes give 10
        /// seconds.
        /// </summary>
        public void UpdateDownloadState()
        {
            int progress = 0;
            long totalBytes = 0L;
            long downloadedBytes = 0L;
            long remainingSeconds = 0L;

            totalBytes = _productTotalBytes;
            downloadedBytes = _productDownloadedBytes;

            // With no dependencies prepared, only the main package counts.
            if (_requiredDependencies != null)
            {
                foreach (var dependency in _requiredDependencies)
                {
                    totalBytes += dependency.TotalBytes;
                    downloadedBytes += dependency.DownloadedBytes;
                }
            }

            // Math.Max(1, total) avoids dividing by zero before sizes are known; a total of 0
            // gives progress 0. The cast truncates, so 99.9 becomes 99.
            progress = (int)(((double)downloadedBytes / Math.Max(1, (double)totalBytes)) * 100);

            if (_downloadSpeed != 0)
            {
                // Max(0, …) keeps the estimate at zero if the downloaded count ever exceeds the
                // total.
                remainingSeconds = (long)(Math.Max(0, (double)(totalBytes - downloadedBytes)) / _downloadSpeed);
            }

            // Results are assigned through the properties, so notifications fire only for the
            // values that changed.
            DownloadProgress = progress;
            TotalBytes = totalBytes;
            DownloadedBytes = downloadedBytes;
            RemainingSeconds = remainingSeconds;
        }

        /// <summary>
        /// Falls back to the bundled default cover when no finished cover file exists. Any failure
        /// while decoding yields null instead of an exception.
        /// </summary>
        public async Task<BitmapSource> LoadLocalCoverAsync()
        {
            if (!IsCoverDownloaded())
            {
                return await LoadDefaultCoverAsync();
            }

            BitmapSource bitmap = null;
            string coverPath = CoverPath;

            try
            {
                // Decoding runs on a thread-pool thread so the calling thread is not blocked.
                await Task.Run(() =>
                {
                    bitmap = ImageHelper.CreateThumbnail(coverPath, 243, 135, BitmapCacheOption.OnLoad, BitmapCreateOptions.IgnoreImageCache);
                    // Freezing is needed because the bitmap was created on another thread; WPF
                    // lets a frozen bitmap be used from the UI thread.
                    bitmap.Freeze();
                });
            }
            catch
            {
                return null;
            }

            return bitmap;
        }

        /// <summary>
        /// Assigns the backing fields directly, so no NotifyPropertyChanged call is made for the
        /// URL, cover or dependency values. Any earlier dependency list is replaced, or cleared
        /// when the package has none.
        /// </summary>
        public void PrepareInstallation(Product p)
        {
            _downloadUrl = p.Package.DownloadUrl;
            _coverUrl = p.Cover.Big;

            var ds = p.Package.Dependencies;

            if (ds == null)
            {
                _requiredDependencies = null;
                return;
            }

            var dws = new List<VRDependencyWrapper>();

            foreach(var d in ds)
            {
                // Each dependency wrapper gets this product as its owner.
                var dw = new VRDependencyWrapper(d,this);
                dws.Add(dw);
            }

            _requiredDependencies = dws;
            
        }

        /// <summary>
        /// Builds a separate wrapper for the new version, and stores the dependencies for the
        /// update on this wrapper.
        /// </summary>
        public void PrepareUpdating(Ixtelin.VR.Product product)
        {
            // The new model copies LibraryID, RootName and LibraryContentFolderName, so its path
            // properties resolve to the same product folder as the installed version. It is marked
            // Installed from the start.
            var productWrapper = new VRProductWrapper(new VRProduct(product)
                {
                    LibraryID = Model.LibraryID,
                    RootName = Model.RootName,
                    LibraryContentFolderName = Model.LibraryContentFolderName,
                    Status = VRProductStatuses.Installed
                })
            {
                Library = Library,
                DownloadUrl = product.Package.DownloadUrl,
                CoverUrl = product.Cover.Big
            };

            // Assigned to the field, so no NewVersionProduct notification is raised;
            // IsUpdatingPrepared becomes true.
            _newVersionProduct = productWrapper;

            var ds = product.Package.Dependencies;

            if (ds == null)
            {
                _requiredDependencies = null;
                return;
            }

            var dws = new List<VRDependencyWrapper>();

            foreach (var d in ds)
            {
                // The dependencies are owned by this wrapper, not by the new-version wrapper, so
                // their progress counts toward this wrapper's UpdateDownloadState.
                var dw = new VRDependencyWrapper(d, this);
                dws.Add(dw);
            }

            _requiredDependencies = dws;
        }

        /// <summary>
        /// Deletes only if present, so repeated calls or a missing file are no-ops. File.Delete can
        /// still throw if the file is locked.
        /// </summary>
        public void DeletePackageTmp()
        {
            string path = PackageTmpPath;

            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void DeletePackage()
        {
            string path = PackagePath;

            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Each dependency wrapper deletes its own package file; a null or empty list does nothing.
        /// </summary>
        public void DeleteDependenciesPackage()
        {
            if (_requiredDependencies == null || _requiredDependencies.Count == 0)
            {
                return;
            }

            foreach (var dw in _requiredDependencies)
            {
                dw.DeletePackage();
            }
        }

        public void DeleteDependenciesPackageTmp()
        {
            if (_requiredDependencies == null || _requiredDependencies.Count == 0)
            {
                return;
            }

            foreach (var dw in _requiredDependencies)
            {
                dw.DeletePackageTmp();
            }
        }

        /// <summary>
        /// The old pair is disposed first, so a previous operation's token or event is not reused.
        /// Call this before starting work that Cancel should be able to stop.
        /// </summary>
        public void ResetCancellationSource()
        {
            DisposeCancellationSource();

            _cancellationEvent = new ManualResetEvent(false);
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Signals both mechanisms so waiters on the token and on the event are released. The
        /// IsCancellationRequested check keeps a second call from cancelling again. After
        /// DisposeCancellationSource both fields are null and this does nothing.
        /// </summary>
        public void Cancel()
        {
            if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }

            if (_cancellationEvent != null)
            {
                _cancellationEvent.Set();
            }
        }

        /// <summary>
        /// Fields are nulled after disposal, so later Cancel or Reset calls see no stale disposed
        /// objects.
        /// </summary>
        public void DisposeCancellationSource()
        {
            if (_cancellationEvent != null)
            {
                _cancellationEvent.Dispose();
                _cancellationEvent = null;
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Creates the Content and Covers folders under RootPath if missing.
        /// Directory.CreateDirectory also creates missing parent folders.
        /// </summary>
        public void CreateDirectory()
        {
            string contentPath = ContentPath;
            string coverPath = CoverDirectoryPath;

            if (!Directory.Exists(contentPath))
            {
                Directory.CreateDirectory(contentPath);
            }

            if (!Directory.Exists(coverPath))
            {
                Directory.CreateDirectory(coverPath);
            }
        }

        /// <summary>
        /// Recursive delete of the whole product folder, including content and covers.
        /// </summary>
        public void DeleteDirectory()
        {
            string path = RootPath;

            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Loads the cover shipped beside the application, at the same 243 by 135 thumbnail size as
        /// the local cover. Returns null if the file is missing or cannot be decoded.
        /// </summary>
        private static async Task<BitmapSource> LoadDefaultCoverAsync()
        {
            BitmapSource bitmap = null;
            string coverPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Skins\Icons\GameStore\DefaultCover.png");

            if (!File.Exists(coverPath))
            {
                return null;
            }

            try
            {
                await Task.Run(() =>
                {
                    bitmap = ImageHelper.CreateThumbnail(coverPath, 243, 135, BitmapCacheOption.OnLoad, BitmapCreateOptions.IgnoreImageCache);
                    bitmap.Freeze();
                });
            }
            catch
            {
                return null;
            }

            return bitmap;
        }
    }
}
