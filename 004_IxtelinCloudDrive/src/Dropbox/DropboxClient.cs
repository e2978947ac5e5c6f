/*
 * Connects the shared cloud-drive client contract to Dropbox. It covers browser-based OAuth login,
 * quota lookup, metadata listing, file and directory upload and download, delete and move. Most
 * operations come in a blocking and an awaitable form. Both forms build requests through one
 * RequestHelper and send them either to ApiBaseUrl (account, metadata, move, delete) or to
 * ApiContentBaseUrl (file bytes). Uploads choose between a single PUT and a start/append/commit
 * chunked session by file size. Downloads stream the body into a local file and resume with ranged
 * requests after transport failures. Progress is kept in per-instance byte counters that
 * BeginUpload/BeginDownload reset and EndUpload/EndDownload report and clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;

using RestSharp;
using Ixtelin.CloudDrive.Dropbox.Helpers;
using Ixtelin.CloudDrive.Dropbox.Models;
using System.Threading;
using Ixtelin.CloudDrive.InterfaceDefine;
using Ixtelin.CloudDrive.ToolKit;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using OAuth2AuthorizationFlow = Ixtelin.CloudDrive.OneDrive.Helpers.OAuth20TokenFlows;

namespace Ixtelin.CloudDrive.Dropbox
{
    /// <summary>
    /// Fills in BaseClient's Inner* hooks; the public entry points and the Execute/ExecuteTaskAsync
    /// plumbing come from the base class.
    /// </summary>
    public class DropboxClient : BaseClient
    {
        /// <summary>
        /// Both URLs are read from application settings on every access, so a changed setting
        /// applies to the next request built.
        /// </summary>
        private static string ApiBaseUrl { get { return Properties.Settings.Default.DropboxApiBaseUrl; } }
        private static string ApiContentBaseUrl { get { return Properties.Settings.Default.DropboxApiContentBaseUrl; } }

        /// <summary>
        /// Version string handed to RequestHelper once, in the constructor.
        /// </summary>
        private const string Version = "1";

        /// <summary>
        /// Root returns one of these two names depending on UseSandbox, and every path-based
        /// request is built with it.
        /// </summary>
        private const string SandboxRoot = "sandbox";
        private const string DropboxRoot = "dropbox";

        /// <summary>
        /// New instances address the sandbox root until UseSandbox is set to false.
        /// </summary>
        private bool _useSandbox = true;

        private RequestHelper _requestHelper;

        private readonly string _appKey;
        private readonly string _appsecret;
        private readonly string _callbackUri;

        /// <summary>
        /// Running totals for one upload operation; a whole directory upload shares one pair, so
        /// every file's bytes add to a single total.
        /// </summary>
        private long _bytesUploaded;
        private long _totalUploadBytes;

        /// <summary>
        /// Running totals for one download; only GetFileContinue/GetFileContinueTask with
        /// useResponseSize true set the total.
        /// </summary>
        private long _bytesDownload;
        private long _totalDownloadBytes;

        /// <summary>
        /// Buffer sizes for each read in ProcessResponseStream and ProcessUploadStream. Each loop
        /// pass lasts at least 25 ms, so 131,072 bytes per pass caps a transfer near 131,072 × 40 =
        /// 5,242,880 bytes per second.
        /// </summary>
        private long _downloadDelta = 128 * 1024; //默认128K
        private long _uploadDelta = 128 * 1024; //默认128K

        /// <summary>
        /// The first request of a chunked session sends at most _startChunkSize bytes, and each
        /// later append sends at most _chunkSize bytes.
        /// </summary>
        private long _startChunkSize = 128 * 1024;//默认128K
        private long _chunkSize = 8 * 1024 * 1024;//默认8M

        /// <summary>
        /// Files of at most this many bytes (20,971,520) go up in one PUT; a file of exactly that
        /// size still uses PUT, and larger ones use a chunked session.
        /// </summary>
        private long _uploadStrategyDividingSize = 20*1024*1024;//默认20M

        /// <summary>
        /// Stores the app credentials and callback; the app key and callback URI are what
        /// BuildAuthorizeUrl puts into the authorize request.
        /// </summary>
        public DropboxClient(string appKey, string appSecret, string callbackUri)
            : base()
        {
            _appKey = appKey;
            _appsecret = appSecret;
            _callbackUri = callbackUri;
            _requestHelper = new RequestHelper(Version);
        }

        #region InnerLogin

        /// <summary>
        /// A non-empty Token short-circuits to success with the stored Token and RefreshToken, and
        /// no window is shown. Otherwise it opens the authorize page in a modal browser window and
        /// watches every frame load for a URL carrying access_token=. After the window closes, it
        /// reports a parse exception, no result, a provider error or an empty token, in that order,
        /// before returning success. On success the refresh token is always an empty string.
        /// </summary>
        protected override LoginResult InnerLogin()
        {
            if (!string.IsNullOrEmpty(Token))
                return new LoginResult(InterfaceDefine.CustomErrorCodeEnum.Success, 0, null, null, Token, RefreshToken);

            Uri url = BuildAuthorizeUrl(OAuth2AuthorizationFlow.Token, _callbackUri);

            AuthorizeInfo authInfo = null;
            Exception parseEx = null;

            ViewController vc;
            if (this.ContentWinSize.IsEmpty)
                vc = new ViewController();
            else
                vc = new ViewController(this.ContentWinSize);
            // The handler only records authInfo or parseEx into captured locals, which are read
            // after ShowDialog returns. Closing goes through the window's Dispatcher rather than
            // touching the window directly from the event's thread.
            vc.OAuthWebBrowser.FrameLoadStart += (s, e) =>
            {
                if (e.Url.Contains("access_token="))
                {
                    try
                    {
                        authInfo = new AuthorizeInfo(e.Url);
                    }
                    catch (Exception ex)
                    {
                        parseEx = ex;
                    }

                    vc.OAuthWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        vc.OAuthWindow.Close();
                    }));
                }
            };
            // The address is set before ShowDialog so navigation starts once the window appears;
            // ShowDialog blocks here until the window is closed by the handler or by the user.
            vc.OAuthWebBrowser.Address = url.AbsoluteUri;
            vc.OAuthWindow.ShowDialog();
            // Runs on every path past the dialog, before any result is examined.
            DeleteCookie();

            if (parseEx != null)
            {
                return new LoginResult(InterfaceDefine.CustomErrorCodeEnum.Exception, 0, "Ocurr an error during parse authorize result", parseEx, string.Empty, string.Empty);
            }

            // Reached when the window was closed without any frame URL containing access_token=,
            // for example when the user closed it.
            if (authInfo == null)
            {
                return new LoginResult(InterfaceDefine.CustomErrorCodeEnum.UnknowError, 0, "Get authorize result failed", null, string.Empty, string.Empty);
            }

            // Either field being non-blank counts as failure, even if a token was also parsed.
            if (!string.IsNullOrWhiteSpace(authInfo.Error) || !string.IsNullOrWhiteSpace(authInfo.Error_Description))
            {
                return new LoginResult(InterfaceDefine.CustomErrorCodeEnum.HttpError, 0, string.Format("{0} {1}", authInfo.Error, authInfo.Error_Description), null, string.Empty, string.Empty);
            }

            if (string.IsNullOrWhiteSpace(authInfo.Access_Token))
            {
                return new LoginResult(InterfaceDefine.CustomErrorCodeEnum.UnknowError, 0, "Get token failed", null, string.Empty, string.Empty);
            }

            return new LoginResult(InterfaceDefine.CustomErrorCodeEnum.Success, 0, string.Empty, null, authInfo.Access_Token, string.Empty);
        }

        /// <summary>
        /// The login window is modal on the caller's (UI) thread, so the async form runs it there too.
        /// </summary>
        protected override Task<LoginResult> InnerLoginAsync()
        {
            // The returned task is already completed: the caller's thread sits in ShowDialog until
            // the window closes.
            return Task.FromResult(InnerLogin());
        }

        protected override string CookieKey
        {
            // Key the base class associates with this provider's cookies.
            get { return "dropbox"; }
        }
        #endregion

        #region GetAccountInfo
        /// <summary>
        /// Quota mapping: used = normal + shared, free = quota − used. For example, quota
        /// 2,147,483,648, normal 1,000,000,000 and shared 147,483,648 give used 1,147,483,648 and
        /// free 1,000,000,000. Without quota_info, the three space fields keep their defaults.
        /// </summary>
        protected override AccountInfoResult InnerGetAccountInfo()
        {
            Log("Enter InnerGetAccountInfo");

            var request = _requestHelper.CreateAccountInfoRequest();
            var response = Execute<AccountInfo>(request, ApiBaseUrl);

            Log("Leave InnerGetAccountInfo {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<AccountInfoResult, AccountInfo>(response, (result, data) =>
            {
                QuotaInfo quotaInfo = data.quota_info;
                if (quotaInfo != null)
                {
                    result.TotalSpace = quotaInfo.quota;
                    result.UsedSpace = quotaInfo.normal + quotaInfo.shared;
                    result.FreeSpace = result.TotalSpace - result.UsedSpace;
                }
            });
        }

        /// <summary>
        /// Same request and same quota arithmetic as InnerGetAccountInfo, awaited with the caller's
        /// token source.
        /// </summary>
        protected override async Task<AccountInfoResult> InnerGetAccountInfoAsync(CancellationTokenSource tokenSource)
        {
            Log("Enter InnerGetAccountInfoAsync");

            var request = _requestHelper.CreateAccountInfoRequest();
            var response = await ExecuteTaskAsync<AccountInfo>(request, ApiBaseUrl, tokenSource);

            Log("Leave InnerGetAccountInfoAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<AccountInfoResult, AccountInfo>(response, (result, data) =>
            {
                QuotaInfo quotaInfo = data.quota_info;
                if (quotaInfo != null)
                {
                    result.TotalSpace = quotaInfo.quota;
                    result.UsedSpace = quotaInfo.normal + quotaInfo.shared;
                    result.FreeSpace = result.TotalSpace - result.UsedSpace;
                }
            });
        }
        #endregion

        #region GetMetaFileInfo

        /// <summary>
        /// Metadata of the single item (list is false, so no children are requested). DownloadURL
        /// is filled with the path because the download methods here address files by path.
        /// </summary>
        protected override MetaFileInfoResult InnerGetMetaFileInfo(string filePath)
        {
            Log("Enter InnerGetMetaFileInfo");

            var response = GetMetaData(filePath, false);

            Log("Leave InnerGetMetaFileInfo {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<MetaFileInfoResult, MetaData>(response, (result, data) =>
            {
                result.FilePath = data.Path;
                result.DownloadURL = data.Path; //dropbox DownloadURL is filePath
                result.IsDir = data.Is_Dir;
                result.IsDeleted = data.Is_Deleted;
                result.FileSize = data.Bytes;
            });
        }

        /// <summary>
        /// Awaitable twin of InnerGetMetaFileInfo with identical field mapping.
        /// </summary>
        protected override async Task<MetaFileInfoResult> InnerGetMetaFileInfoAsync(string filePath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerGetMetaFileInfoAsync");

            var response = await GetMetaDataTask(filePath, false, tokenSource);

            Log("Leave InnerGetMetaFileInfoAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<MetaFileInfoResult, MetaData>(response, (result, data) =>
            {
                result.FilePath = data.Path;
                result.DownloadURL = data.Path; //dropbox DownloadURL is filePath
                result.IsDir = data.Is_Dir;
                result.IsDeleted = data.Is_Deleted;
                result.FileSize = data.Bytes;
            });
        }
        #endregion

        #region GetMetaFileInfos
        /// <summary>
        /// Fetches the whole subtree first, with folder sizes summed by GetMetaDataTaskRecursively.
        /// It then converts the tree and returns only the root's children; the root entry itself is
        /// dropped. If the call fails, ToResult gets the failed response and the recursion's
        /// partial data is not used.
        /// </summary>
        protected override async Task<MetaFileInfosResult> InnerGetChildMetaFileInfosAsync(string parentPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerGetChildMetaFileInfosAsync");

            var response = await GetMetaDataTaskRecursively(parentPath, tokenSource);

            Log("Leave InnerGetChildMetaFileInfosAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<MetaFileInfosResult, MetaData>(response, (result, data) =>
            {
                List<MetaFileInfo> childs = new List<MetaFileInfo>();
                if (data != null)
                {
                    childs = ConvertMetaDataToMetaFileInfo(data).Children;
                }
                result.MetaFileInfos = childs;
            });
        }

        /// <summary>
        /// 将MetaData转换成新的结构MetaFileInfo 
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns></returns>
        private MetaFileInfo ConvertMetaDataToMetaFileInfo(MetaData metadata)
        {
            // Recursive conversion: every node gets its own converted Contents as Children.
            // FileName is the last path segment, e.g. "/Photos/a.jpg" yields "a.jpg", since
            // Path.GetFileName also splits on '/'.
            var result = new MetaFileInfo()
            {
                FilePath = metadata.Path,
                FileName = Path.GetFileName(metadata.Path),
                DownloadURL = metadata.Path, //dropbox DownloadURL is filePath
                IsDir = metadata.Is_Dir,
                IsDeleted = metadata.Is_Deleted,
                FileSize = metadata.Bytes,
            };

            // Children is never null; items without Contents get an empty list, so callers can
            // enumerate without a null check.
            List<MetaFileInfo> childs = new List<MetaFileInfo>();
            if (metadata.Contents != null && metadata.Contents.Any())
            {
                foreach (var subMeta in metadata.Contents)
                {
                    var child = ConvertMetaDataToMetaFileInfo(subMeta);
                    childs.Add(child);
                }
            }
            result.Children = childs;

            return result;
        }

        #endregion

        #region UploadFile

        /// <summary>
        /// FileInfo.Length throws for a missing file, so nothing is reported and no request is sent
        /// in that case. The size chooses PUT or chunked upload, and overwrite is always true.
        /// </summary>
        protected override SyncFilesResult InnerUploadFile(string cloudPath, string localPath)
        {
            IRestResponse<MetaData> response = null;

            var fileInfo = new FileInfo(localPath);

            BeginUpload(Math.Max(fileInfo.Length, 0));
            if (fileInfo.Length <= UploadStrategyDividingSize)
            {
                response = UploadFilePUT(cloudPath, localPath, true, null); // 当前版本文件必须 以覆盖型方式上传
            }
            else
            {
                response = ChunkedUpload(cloudPath, localPath, true, null);
            }
            // Reports total/total and clears the counters whatever the upload's outcome; success
            // or failure is carried only by the returned result.
            EndUpload();

            return RestSharpHelper.ToResult<SyncFilesResult, MetaData>(response, null);
        }

        /// <summary>
        /// Same size-based choice as InnerUploadFile; the token source is passed through to the
        /// request and to the body-writing loop.
        /// </summary>
        protected override async Task<SyncFilesResult> InnerUploadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            IRestResponse<MetaData> response = null;

            var fileInfo = new FileInfo(localPath);

            BeginUpload(Math.Max(fileInfo.Length, 0));
            if (fileInfo.Length <= UploadStrategyDividingSize)
            {
                response = await UploadFilePUTTask(cloudPath, localPath, true, null, tokenSource); // 当前版本文件必须 以覆盖型方式上传
            }
            else
            {
                response = await ChunkedUploadTask(cloudPath, localPath, true, null, tokenSource);
            }
            EndUpload();

            return RestSharpHelper.ToResult<SyncFilesResult, MetaData>(response, null);
        }
        #endregion

        #region UploadDirectory
        /// <summary>
        /// Uploads the tree into a sibling folder named "&lt;cloudPath&gt;_tmp". Only after every
        /// file succeeds does it delete the existing target and move the temp folder into its
        /// place; on failure the temp folder is deleted and the target is left untouched. The
        /// progress total is the local tree size from dir.Size().
        /// </summary>
        protected override SyncFilesResult InnerUploadDirectory(string cloudPath, string localPath)
        {
            Log("Enter InnerUploadDirectory");

            var dir = new DirectoryInfo(localPath);
            if (!dir.Exists)
            {
                throw new InvalidOperationException(string.Format("Directory no exist: {0}", localPath));
            }

            long totalSize = dir.Size();
            BeginUpload(Math.Max(totalSize, 0));

            // Dropping a trailing '/' makes the suffix attach to the folder name: "/docs/" becomes
            // "/docs" and then "/docs_tmp".
            if (cloudPath.EndsWith("/"))
            {
                cloudPath = cloudPath.Substring(0, cloudPath.Length - 1);
            }
            string tmpCloudPath = cloudPath + "_tmp";

            var response = InnerUploadDirectoryNotTemporary(tmpCloudPath, localPath);
            // A null response means not one file exists anywhere in the local tree, so no request
            // was made.
            if (response == null)
            {
                EndUpload();
                return new SyncFilesResult(CustomErrorCodeEnum.NotFound, 0, "No file in " + localPath, null);
            }

            Log("In InnerUploadDirectory {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            if (!RestSharpHelper.IsSuccess(response))
            {
                // The delete outcome is not checked; the returned result still reflects the failed
                // upload.
                Delete(tmpCloudPath);
            }
            else
            {
                // The outcome of deleting the old target is ignored (it may not exist); what is
                // returned is the Move response.
                Delete(cloudPath);
                response = Move(tmpCloudPath, cloudPath);
                Log("In MoveDirectory {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);
            }

            EndUpload();

            return RestSharpHelper.ToResult<SyncFilesResult, MetaData>(response, null);
        }

        /// <summary>
        /// Uploads this folder's files first, then recurses into subfolders, stopping at the first
        /// failed response and returning it. Exceptions during enumeration or upload become an
        /// Error response via ErrorResponse. Folders are never created on their own, so empty local
        /// subfolders produce no request. It returns the last response seen, or null when the
        /// subtree holds no files.
        /// </summary>
        private IRestResponse<MetaData> InnerUploadDirectoryNotTemporary(string cloudPath, string localPath)
        {
            if (!Directory.Exists(localPath))
            {
                throw new InvalidOperationException(string.Format("Directory no exist: {0}", localPath));
            }

            if (cloudPath.EndsWith("/"))
            {
                cloudPath = cloudPath.Substring(0, cloudPath.Length - 1);
            }

            var dirInfo = new DirectoryInfo(localPath);
            IRestResponse<MetaData> response = null;

            //先上传文件
            try
            {
                var files = dirInfo.EnumerateFiles();
                foreach (var file in files)
                {
                    var cloudFilePath = cloudPath + "/" + file.Name;
                    if (file.Length <= UploadStrategyDividingSize)
                    {
                        response = UploadFilePUT(cloudFilePath, file.FullName, true, null); // 当前版本文件必须 以覆盖型方式上传
                    }
                    else
                    {
                        response = ChunkedUpload(cloudFilePath, file.FullName, true, null);
                    }
                    if (!RestSharpHelper.IsSuccess(response))
                    {
                        return response;
                    }
                }
            }
            catch (Exception ex)
            {
                return ErrorResponse(ex);
            }

            //上传子目录
            try
            {
                var dirs = dirInfo.EnumerateDirectories();
                foreach (var dir in dirs)
                {
                    var cloudDirPath = cloudPath + "/" + dir.Name;

                    // "?? response" keeps the earlier successful response when a subfolder had no
                    // files, so an empty subfolder cannot turn the result into null.
                    response = InnerUploadDirectoryNotTemporary(cloudDirPath, dir.FullName) ?? response;
                    if (response != null && !RestSharpHelper.IsSuccess(response))
                    {
                        return response;
                    }
                }
            }
            catch (Exception ex)
            {
                return ErrorResponse(ex);
            }

            return response;
        }

        /// <summary>
        /// Same temp-folder-then-swap scheme as InnerUploadDirectory, with the size walk and every
        /// request awaited.
        /// </summary>
        protected override async Task<SyncFilesResult> InnerUploadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {

            Log("Enter InnerUploadDirectoryAsync");

            var dir = new DirectoryInfo(localPath);
            if (!dir.Exists)
            {
                throw new InvalidOperationException(string.Format("Directory no exist: {0}", localPath));
            }

            // The size walk is awaited here, whereas the blocking variant computes it inline with
            // Size().
            long totalSize = await dir.SizeTask();
            BeginUpload(Math.Max(totalSize, 0));

            if (cloudPath.EndsWith("/"))
            {
                cloudPath = cloudPath.Substring(0, cloudPath.Length - 1);
            }
            string tmpCloudPath = cloudPath + "_tmp";

            var response = await InnerUploadDirectoryNotTemporaryTask(tmpCloudPath, localPath, tokenSource);
            if (response == null)
            {
                EndUpload();
                return new SyncFilesResult(CustomErrorCodeEnum.NotFound, 0, "No file in " + localPath, null);
            }

            Log("In InnerUploadDirectoryAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            if (!RestSharpHelper.IsSuccess(response))
            {
                // Cleanup, delete and move are sent with a null token source, so they are not tied
                // to the caller's cancellation.
                await DeleteTask(tmpCloudPath, null);
            }
            else
            {
                await DeleteTask(cloudPath, null);
                response = await MoveTask(tmpCloudPath, cloudPath, null);
                Log("In MoveDirectoryAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);
            }

            EndUpload();

            return RestSharpHelper.ToResult<SyncFilesResult, MetaData>(response, null);
        }

        /// <summary>
        /// Awaitable twin of InnerUploadDirectoryNotTemporary with the same stop-at-first-failure
        /// and null-for-no-files rules. The token source reaches every file upload and nested call.
        /// </summary>
        private async Task<IRestResponse<MetaData>> InnerUploadDirectoryNotTemporaryTask(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            if (!Directory.Exists(localPath))
            {
                throw new InvalidOperationException(string.Format("Directory no exist: {0}", localPath));
            }

            if (cloudPath.EndsWith("/"))
            {
                cloudPath = cloudPath.Substring(0, cloudPath.Length - 1);
            }

            var dirInfo = new DirectoryInfo(localPath);
            IRestResponse<MetaData> response = null;

            //先上传文件
            try
            {
                var files = await Task.Run(() => { return dirInfo.EnumerateFiles(); });
                if (files.Count() > 0)
                {
                    // Files are sent from the last index to the first. The enumerable from
                    // EnumerateFiles is not a list, so Count() and each ElementAt(i) walk the
                    // directory listing again.
                    for (var i = files.Count() - 1; i >= 0; i--)
                    {
                        var file = files.ElementAt(i);
                        var cloudFilePath = cloudPath + "/" + file.Name;

                        if (file.Length <= UploadStrategyDividingSize)
                        {
                            response = await UploadFilePUTTask(cloudFilePath, file.FullName, true, null, tokenSource); // 当前版本文件必须 以覆盖型方式上传
                        }
                        else
                        {
                            response = await ChunkedUploadTask(cloudFilePath, file.FullName, true, null, tokenSource);
                        }

                        if (!RestSharpHelper.IsSuccess(response))
                        {
                            return response;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return ErrorResponse(ex);
            }

            //上传子目录
            try
            {
                var dirs = await Task.Run(() => { return dirInfo.EnumerateDirectories(); });
                foreach (var dir in dirs)
                {
                    var cloudDirPath = cloudPath + "/" + dir.Name;

                    // Same null-keeping rule as the blocking variant; the caller's token source
                    // flows into the nested call.
                    response = await InnerUploadDirectoryNotTemporaryTask(cloudDirPath, dir.FullName, tokenSource) ?? response;
                    if (response != null && !RestSharpHelper.IsSuccess(response))
                    {
                        return response;
                    }
                }
            }
            catch (Exception ex)
            {
                return ErrorResponse(ex);
            }

            return response;
        }
        #endregion

        #region DownloadFile
        /// <summary>
        /// localPath is the target folder, and the file keeps its cloud name: "/Docs/report.pdf"
        /// into "C:\dl" becomes "C:\dl\report.pdf". Progress uses the response's Content-Length.
        /// </summary>
        protected override SyncFilesResult InnerDownloadFile(string cloudPath, string localPath)
        {
            Log("Enter InnerDownloadFile");

            localPath = Path.Combine(localPath, new FileInfo(cloudPath).Name);
            var response = GetFileContinue(cloudPath, localPath);

            Log("In InnerDownloadFile {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<SyncFilesResult>(response);
        }

        /// <summary>
        /// Same path composition as InnerDownloadFile; no revision is requested, and the token
        /// source reaches both request and copy loop.
        /// </summary>
        protected override async Task<SyncFilesResult> InnerDownloadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerDownloadFileAsync");

            localPath = Path.Combine(localPath, new FileInfo(cloudPath).Name);
            var response = await GetFileContinueTask(cloudPath, localPath, true, null, tokenSource);

            Log("In InnerDownloadFileAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<SyncFilesResult>(response);
        }
        #endregion

        #region DownloadDirectory
        /// <summary>
        /// Lists the cloud folder and mirrors it locally, recursing into subfolders and downloading
        /// files. It stops at the first child whose result is not Success. A failed listing,
        /// missing data or an empty folder returns the listing's result without touching the local
        /// disk.
        /// </summary>
        protected override SyncFilesResult InnerDownloadDirectory(string cloudPath, string localPath)
        {
            // Backslashes become '/' so the trailing-slash check and later LastIndexOf('/') work
            // on the cloud path.
            cloudPath = cloudPath.Replace('\\', '/');
            if (cloudPath.EndsWith("/"))
            {
                cloudPath = cloudPath.Substring(0, cloudPath.Length - 1);
            }

            var response = GetMetaData(cloudPath, true);
            if (!RestSharpHelper.IsSuccess(response) || (response.Data == null) || (response.Data.Contents == null) || response.Data.Contents.Count == 0)
            {
                return RestSharpHelper.ToResult<SyncFilesResult>(response);
            }

            // Recording whether the folder was created here limits the rollback below to folders
            // this call made; an existing folder is never deleted.
            bool created = !Directory.Exists(localPath);
            if (created)
            {
                Directory.CreateDirectory(localPath);
            }

            SyncFilesResult result = null;
            foreach (var subMeta in response.Data.Contents)
            {
                // The suffix keeps its leading '/': child "/A/b.txt" under "C:\out" gives
                // "C:\out/b.txt", which Windows accepts as a path.
                var localSubPath = localPath + subMeta.Path.Substring(subMeta.Path.LastIndexOf('/'));
                if (subMeta.Is_Dir)
                {
                    result = InnerDownloadDirectory(subMeta.Path, localSubPath);
                }
                else
                {
                    // useResponseSize is false, so no per-file BeginDownload/EndDownload runs;
                    // bytes are only reported if a download total was already set.
                    result = RestSharpHelper.ToResult<SyncFilesResult>(GetFileContinue(subMeta.Path, localSubPath, false));
                }

                if (result.CustomErrorCode != CustomErrorCodeEnum.Success)
                {
                    break;
                }
            }

            // result is non-null here because the early return guarantees at least one child was
            // processed.
            if (result.CustomErrorCode != CustomErrorCodeEnum.Success && created)
            {
                Directory.Delete(localPath, true);
            }

            return result;
        }

        /// <summary>
        /// Awaitable twin of InnerDownloadDirectory with the same listing, naming, stop and
        /// rollback rules.
        /// </summary>
        protected override async Task<SyncFilesResult> InnerDownloadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            cloudPath = cloudPath.Replace('\\', '/');
            if (cloudPath.EndsWith("/"))
            {
                cloudPath = cloudPath.Substring(0, cloudPath.Length - 1);
            }

            var response = await GetMetaDataTask(cloudPath, true, tokenSource);
            if (!RestSharpHelper.IsSuccess(response) || (response.Data == null) || (response.Data.Contents == null) || response.Data.Contents.Count == 0)
            {
                return RestSharpHelper.ToResult<SyncFilesResult>(response);
            }

            bool created = !Directory.Exists(localPath);
            if (created)
            {
                Directory.CreateDirectory(localPath);
            }

            SyncFilesResult result = null;
            foreach (var subMeta in response.Data.Contents)
            {
                var localSubPath = localPath + subMeta.Path.Substring(subMeta.Path.LastIndexOf('/'));
                if (subMeta.Is_Dir)
                {
                    result = await InnerDownloadDirectoryAsync(subMeta.Path, localSubPath, tokenSource);
                }
                else
                {
                    result = RestSharpHelper.ToResult<SyncFilesResult>(await GetFileContinueTask(subMeta.Path, localSubPath, false, null, tokenSource));
                }

                if (result.CustomErrorCode != CustomErrorCodeEnum.Success)
                {
                    break;
                }
            }

            if (result.CustomErrorCode != CustomErrorCodeEnum.Success && created)
            {
                Directory.Delete(localPath, true);
            }

            return result;
        }
        #endregion

        #region DeleteFile
        /// <summary>
        /// Deletes the file or folder at cloudPath under the current Root and converts the
        /// response.
        /// </summary>
        protected override DeleteFileResult InnerDeleteFile(string cloudPath)
        {
            Log("Enter InnerDeleteFile");

            var response = Delete(cloudPath);

            Log("Leave InnerDeleteFile {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<DeleteFileResult>(response);
        }

        /// <summary>
        /// Awaitable delete that passes the caller's token source.
        /// </summary>
        protected override async Task<DeleteFileResult> InnerDeleteFileAsync(string cloudPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerDeleteFileAsync");

            var response = await DeleteTask(cloudPath, tokenSource);

            Log("Leave InnerDeleteFileAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return RestSharpHelper.ToResult<DeleteFileResult>(response);
        }
        #endregion

        /// <summary>
        /// list true asks for the children; only callers that set it read Contents.
        /// </summary>
        private IRestResponse<MetaData> GetMetaData(string path, bool list)
        {
            var request = _requestHelper.CreateMetadataRequest(path, Root, list);
            return Execute<MetaData>(request, ApiBaseUrl);
        }

        /// <summary>
        /// 获取文件，可以断点续传
        /// </summary>
        /// <param name="path"></param>
        /// <param name="useResponseSize">是否使用返回值的长度作为文件下载进度计算</param>
        /// <param name="savePath"></param>
        /// <param name="rev"></param>
        /// <returns></returns>
        private IRestResponse GetFileContinue(string path, string savePath, bool useResponseSize = true, string rev = null)
        {
            // The target file is opened with FileMode.Create, so an existing file is truncated.
            // The writer callback records Content-Length and copies the body into it. After a
            // failure, the loop retries with a ranged request from the bytes already written. It
            // retries only when a body had started with a known length and the status is neither
            // Aborted nor Completed, up to 5 times with a 3-second pause.
            var fileInfo = new FileInfo(savePath);
            DirectoryInfo dir = fileInfo.Directory;
            if (!dir.Exists)
            {
                dir.Create();
            }

            // FileShare.Read lets other readers open the file while it is being written.
            using (var fs = new FileStream(fileInfo.FullName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                long totalLength = 0;
                var request = _requestHelper.CreateGetFileRequest(path, Root);
                // With this writer set, the body goes straight to the file through the callback
                // instead of being held in the response.
                request.AdvancedResponseWriter = (stream, httpResponse) =>
                {
                    // An unknown length arrives as −1. BeginDownload is then clamped to 0, which
                    // also disables progress reports, and totalLength ≤ 0 rules out any retry.
                    totalLength = httpResponse.ContentLength;
                    if (useResponseSize)
                        BeginDownload(Math.Max(httpResponse.ContentLength, 0));
                    ProcessResponseStream(fs, stream);
                };
                var response = Execute(request, ApiContentBaseUrl);
                int maxRetry = 5;
                int currentRetry = 0;
                // currentRetry++ is evaluated last, so the counter only advances when a retry is
                // otherwise warranted; values 0 through 4 pass, allowing 5 retries.
                while (!RestSharpHelper.IsSuccess(response)
                    && (response.ResponseStatus != ResponseStatus.Aborted)
                    && (response.ResponseStatus != ResponseStatus.Completed)
                    && totalLength > 0
                    && currentRetry++ < maxRetry)
                {
                    Task.Delay(3 * 1000).Wait();
                    // fs.Position equals the bytes already written, so the ranged request resumes
                    // where the file ends, and GetFile's writer appends at that position.
                    response = GetFile(path, fs, fs.Position, totalLength, rev);
                }

                if (useResponseSize)
                    EndDownload();

                return response;
            }
        }

        /// <summary>
        /// Ranged variant used only for resuming. It does not reset progress, so its bytes keep
        /// adding to the running download total.
        /// </summary>
        private IRestResponse GetFile(string path, Stream saveStream, long startByte, long endByte, string rev = null)
        {
            var request = _requestHelper.CreateGetFileRequest(path, Root, startByte, endByte, rev);
            request.AdvancedResponseWriter = (stream, httpResponse) =>
            {
                ProcessResponseStream(saveStream, stream);
            };

            var response = Execute(request, ApiContentBaseUrl);

            return response;
        }

        /// <summary>
        /// Renames or moves a cloud item under the current Root; it is used to swap the temp folder
        /// into place.
        /// </summary>
        private IRestResponse<MetaData> Move(string fromPath, string toPath)
        {
            var request = _requestHelper.CreateMoveFileRequest(fromPath, toPath, Root);

            return Execute<MetaData>(request, ApiBaseUrl);
        }

        /// <summary>
        /// Packs an exception into a response with status Error, so it can be returned wherever an
        /// upload response is expected and be logged like one.
        /// </summary>
        private static IRestResponse<MetaData> ErrorResponse(Exception ex)
        {
            return new RestResponse<MetaData> { ResponseStatus = ResponseStatus.Error, ErrorException = ex, ErrorMessage = ex.Message };
        }

        /// <summary>
        /// Deletes the cloud item at path under the current Root.
        /// </summary>
        private IRestResponse<MetaData> Delete(string path)
        {
            var request = _requestHelper.CreateDeleteFileRequest(path, Root);

            return Execute<MetaData>(request, ApiBaseUrl);
        }

        /// <summary>
        /// 小于20M的文件使用此上传方式
        /// </summary>
        /// <param name="path">云端保存文件路径</param>
        /// <param name="uploadFilePath">上传文件本地路径</param>
        /// <param name="overwrite">是否需要覆盖</param>
        /// <param name="parentRevision"></param>
        /// <returns></returns>
        private IRestResponse<MetaData> UploadFilePUT(string path, string uploadFilePath, bool overwrite = true, string parentRevision = null)
        {
            // A missing source file throws InvalidOperationException instead of returning a failed
            // response.
            if (!File.Exists(uploadFilePath))
            {
                throw new InvalidOperationException(string.Format(@"Upload file {0} not exist.", uploadFilePath));
            }

            // The synchronous Execute finishes before the using block ends, so the file stays open
            // for the whole body write.
            using (var readStream = new FileStream(new FileInfo(uploadFilePath).FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return UploadFilePUT(path, readStream, overwrite, parentRevision);
            }
        }

        private IRestResponse<MetaData> UploadFilePUT(string path, Stream readStream, bool overwrite = true, string parentRevision = null)
        {
            // The length is taken once. The body writer copies that many bytes in
            // UploadDelta-sized reads from the stream's current position, which is 0 for a freshly
            // opened file.
            long length = readStream.Length;
            var request = _requestHelper.CreateUploadFilePutRequest(path, stream => ProcessUploadStream(readStream, stream, 0, length), length, Root, overwrite, parentRevision);

            return Execute<MetaData>(request, ApiContentBaseUrl);
        }

        /// <summary>
        /// 大于20M的文件上传处理
        /// 分块上传
        /// </summary>
        /// <param name="path">云端保存文件路径</param>
        /// <param name="uploadFilePath">上传文件本地路径</param>
        /// <param name="overwrite">是否需要覆盖</param>
        /// <param name="parentRevision"></param>
        /// <returns></returns>
        private IRestResponse<MetaData> ChunkedUpload(string path, string uploadFilePath, bool overwrite = true, string parentRevision = null)
        {
            // Same existence check and open mode as the single-PUT path.
            if (!File.Exists(uploadFilePath))
            {
                throw new InvalidOperationException(string.Format(@"Upload file {0} not exist.", uploadFilePath));
            }

            using (var readStream = new FileStream(new FileInfo(uploadFilePath).FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ChunkedUpload(path, readStream, readStream.Length, overwrite, parentRevision);
            }
        }

        /// <summary>
        /// Offsets come from the server's ChunkedUpload state, not from a local count. The first
        /// request sends up to StartChunkSize bytes, and each append sends min(ChunkSize, total −
        /// Offset). A 31,457,280-byte file gives one start of 131,072, appends of 8,388,608 (three
        /// times) and 6,160,384, then the commit. A successful append resets the retry count.
        /// </summary>
        private IRestResponse<MetaData> ChunkedUpload(string path, Stream readStream, long length, bool overwrite = true, string parentRevision = null)
        {
            var startPosition = readStream.Position;
            var totalLength = length;
            long sendLength = Math.Min(StartChunkSize, totalLength);
            int maxRetry = 5;
            int currentRetry = 0;

            var startResponse = StartChunkedUpload(readStream, sendLength);
            if (!RestSharpHelper.IsSuccess(startResponse))
            {
                return RestSharpHelper.Generic<MetaData>(startResponse);
            }

            ChunkedUpload state = startResponse.Data;

            sendLength = Math.Min(ChunkSize, totalLength - state.Offset);
            while (sendLength > 0)
            {
                var appendResponse = AppendChunkedUpload(state, readStream, sendLength);
                if (RestSharpHelper.IsSuccess(appendResponse))
                {
                    state = appendResponse.Data;
                    sendLength = Math.Min(ChunkSize, totalLength - state.Offset);
                    currentRetry = 0;
                }
                else
                {
                    // Aborted means the request was cancelled or stopped, so the session is
                    // abandoned without retrying.
                    if (appendResponse.ResponseStatus == ResponseStatus.Aborted)
                    {
                        return RestSharpHelper.Generic<MetaData>(appendResponse);
                    }
                    else if (appendResponse.ResponseStatus == ResponseStatus.Completed && !RestSharpHelper.IsSuccess(appendResponse.StatusCode))
                    {
                        return RestSharpHelper.Generic<MetaData>(appendResponse);
                    }
                    else
                    {
                        // ProcessUploadStream reads from the stream's current position and uses
                        // its offset only for counting. Seeking to startPosition + Offset realigns
                        // the bytes with what the server has acknowledged. After 5 consecutive
                        // failures the last response is returned.
                        readStream.Seek(startPosition + state.Offset, SeekOrigin.Begin);
                        if (currentRetry >= maxRetry)
                        {
                            return RestSharpHelper.Generic<MetaData>(appendResponse);
                        }
                        currentRetry++;
                        Task.Delay(3 * 1000).Wait();
                    }
                }
            }

            // The destination path, Root and overwrite flag are supplied only here; start and
            // append carry no path.
            return CommitChunkedUpload(state, path, overwrite, parentRevision);
        }

        /// <summary>
        /// Opens a session with the first bytes; the returned ChunkedUpload holds the state that
        /// later appends and the commit must pass back.
        /// </summary>
        private IRestResponse<ChunkedUpload> StartChunkedUpload(Stream readStream, long length)
        {
            var request = _requestHelper.CreateChunkedUploadRequest(stream => ProcessUploadStream(readStream, stream, 0, length), length);

            var response = Execute<ChunkedUpload>(request, ApiContentBaseUrl);

            return response;
        }

        /// <summary>
        /// upload.Offset only sets the starting value of the copy loop's counters; the bytes come
        /// from wherever readStream currently is.
        /// </summary>
        private IRestResponse<ChunkedUpload> AppendChunkedUpload(ChunkedUpload upload, Stream readStream, long length)
        {
            var request = _requestHelper.CreateAppendChunkedUploadRequest(upload, stream => ProcessUploadStream(readStream, stream, upload.Offset, length), length);

            var response = Execute<ChunkedUpload>(request, ApiContentBaseUrl);

            return response;
        }

        /// <summary>
        /// Binds the finished session to path under Root; its MetaData response becomes the
        /// upload's result.
        /// </summary>
        private IRestResponse<MetaData> CommitChunkedUpload(ChunkedUpload upload, string path, bool overwrite = true, string parentRevision = null)
        {
            var request = _requestHelper.CreateCommitChunkedUploadRequest(upload, path, Root, overwrite, parentRevision);

            var response = Execute<MetaData>(request, ApiContentBaseUrl);

            return response;
        }

        /// <summary>
        /// Changing this affects every request built afterwards, because Root is re-evaluated each
        /// time.
        /// </summary>
        public bool UseSandbox
        {
            get { return _useSandbox; }
            set { _useSandbox = value; }
        }

        public string Root
        {
            get { return UseSandbox ? SandboxRoot : DropboxRoot; }
        }

        #region Download & Upload配置

        /// <summary>
        /// 下载请求数据流分块下载大小(每次下载大小默认131072，128kb)
        /// </summary>
        public long DownloadDelta
        {
            get { return _downloadDelta; }
            set
            {
                // A zero-length buffer would make the first Read return 0 and end the copy at
                // once, leaving an empty file.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value must be > 0");
                }

                _downloadDelta = value;
            }
        }

        /// <summary>
        /// 上传请求数据流分块上传大小(每次上传大小默认131072，128kb)
        /// </summary>
        public long UploadDelta
        {
            get { return _uploadDelta; }
            set
            {
                // With a zero-length buffer, the copy loop's first chunk length would be 0 and no
                // body bytes would ever be written.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value must be > 0");
                }

                _uploadDelta = value;
            }
        }
        #endregion

        #region 分块上传相关
        /// <summary>
        /// 分块上传的首次上传大小(First chunk size,默认128kb)
        /// </summary>
        private long StartChunkSize
        {
            // Size of the request that opens a chunked session; appends use ChunkSize.
            get { return _startChunkSize; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value must be > 0");
                }

                _startChunkSize = value;
            }
        }

        /// <summary>
        /// 分块上传相关
        /// </summary>
        public long ChunkSize
        {
            get { return _chunkSize; }
            set
            {
                // With 0, the first append length would be min(0, …) = 0, so the loop would be
                // skipped and only the first chunk committed.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value must be > 0");
                }

                _chunkSize = value;
            }
        }

        public long UploadStrategyDividingSize
        {
            // Threshold shared by the single-file and directory uploads for choosing PUT or
            // chunked upload.
            get { return _uploadStrategyDividingSize; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value must be > 0");
                }

                _uploadStrategyDividingSize = value;
            }
        }
        #endregion


        private void ProcessResponseStream(Stream saveStream, Stream responseStream, CancellationToken cancelToken = default(CancellationToken))
        {
            // Copies until Read returns 0 or cancellation is seen. On cancellation it returns
            // normally, leaving whatever was written in the file. Every read, including the final
            // 0-byte one, is passed to AppendDownload.
            var buffer = new byte[DownloadDelta];
            int length = 0;
            do
            {
                if (cancelToken.IsCancellationRequested)
                {
                    break;
                }

                DateTime before = DateTime.Now;
                length = responseStream.Read(buffer, 0, buffer.Length);
                if (length > 0)
                {
                    saveStream.Write(buffer, 0, length);
                }
                AppendDownload(length);
                DateTime after = DateTime.Now;

                // Pads each pass to about 25 ms: a read that took 10 ms is followed by a 15 ms
                // sleep.
                if ((after - before).TotalMilliseconds < 25)
                {
                    Thread.Sleep(25 - (int)((after - before).TotalMilliseconds));
                }
            }
            while (length > 0);
        }

        private void ProcessUploadStream(Stream readStream, Stream writeStream, long offset, long length, CancellationToken cancelToken = default(CancellationToken))
        {
            // Writes at most length bytes from readStream's current position into the request
            // stream. It stops early at end of file (Read returns 0) or on cancellation. offset
            // only shifts the counters: offset 131,072 and length 8,388,608 give endBytes
            // 8,519,680, reached after 64 full reads of 131,072.
            Log("enter ProcessUploadStream offset={0}  length={1}", offset, length);

            if (length <= 0)
                return;
            var endBytes = length + offset;

            var currentBytesUploaded = offset;
            var buffer = new byte[UploadDelta];

            long currentLength = Math.Min(buffer.Length, endBytes - currentBytesUploaded);
            // Starts at 1 so the loop is entered; after each pass it holds the bytes actually
            // read.
            int sendLength = 1;

            while (currentLength > 0 && (sendLength > 0) && !cancelToken.IsCancellationRequested)
            {
                DateTime before = DateTime.Now;
                // currentLength never exceeds buffer.Length, an int, so the cast keeps its value.
                sendLength = readStream.Read(buffer, 0, (int)currentLength);
                if (sendLength > 0)
                {
                    writeStream.Write(buffer, 0, sendLength);
                    currentBytesUploaded += sendLength;
                }
                AppendUpload(sendLength);
                currentLength = Math.Min(buffer.Length, endBytes - currentBytesUploaded);
                DateTime after = DateTime.Now;

                // Same 25 ms pacing as the download loop.
                if ((after - before).TotalMilliseconds < 25)
                {
                    Thread.Sleep(25 - (int)((after - before).TotalMilliseconds));
                }
            }

            Log("leave ProcessUploadStream: currentBytesUploaded={0}  endBytes={1}", currentBytesUploaded, endBytes);
        }

        /// <summary>
        /// Called once per top-level operation, so all files of a directory upload count toward one
        /// total, starting from 0%.
        /// </summary>
        private void BeginUpload(long totalBytes = 0)
        {
            _bytesUploaded = 0;
            _totalUploadBytes = totalBytes;
            RaiseUploadProgressChanged(_bytesUploaded, _totalUploadBytes);
        }

        private void AppendUpload(long currentUploadedBytes)
        {
            // With no total set (0), bytes are neither counted nor reported.
            if (_totalUploadBytes <= 0)
            {
                return;
            }
            _bytesUploaded += currentUploadedBytes;
            RaiseUploadProgressChanged(_bytesUploaded, _totalUploadBytes);
        }

        private void EndUpload()
        {
            // Reports total/total, which is 100% when a total was set and 0% when it was 0, then
            // clears both counters.
            RaiseUploadProgressChanged(_totalUploadBytes, _totalUploadBytes);
            _bytesUploaded = 0;
            _totalUploadBytes = 0;
        }

        /// <summary>
        /// Download counterpart of BeginUpload; only called when the response length is used for
        /// progress.
        /// </summary>
        private void BeginDownload(long totalBytes = 0)
        {
            _bytesDownload = 0;
            _totalDownloadBytes = totalBytes;
            RaiseDownloadProgressChanged(_bytesDownload, _totalDownloadBytes);
        }

        private void AppendDownload(long currentDownloadBytes)
        {
            // Same rule as AppendUpload: nothing is counted or reported without a positive total.
            if (_totalDownloadBytes <= 0)
            {
                return;
            }
            _bytesDownload += currentDownloadBytes;
            RaiseDownloadProgressChanged(_bytesDownload, _totalDownloadBytes);
        }

        private void EndDownload()
        {
            // Emits the final total/total report and clears the download counters.
            RaiseDownloadProgressChanged(_totalDownloadBytes, _totalDownloadBytes);
            _bytesDownload = 0;
            _totalDownloadBytes = 0;
        }

        private void RaiseUploadProgressChanged(long bytesUploaded, long totalBytes)
        {
            int percentage = 0;
            if (totalBytes > 0)
            {
                // Integer truncation: 1,500 of 4,000 bytes gives 37.5, reported as 37.
                percentage = (int)((double)bytesUploaded / totalBytes * 100);
            }

            OnHttpSendProgress(new HttpSendProgressEventArgs(bytesUploaded, percentage, totalBytes));
        }

        private void RaiseDownloadProgressChanged(long bytesDownload, long totalBytes)
        {
            int percentage = 0;
            if (totalBytes > 0)
            {
                percentage = (int)((double)bytesDownload / totalBytes * 100);
            }

            // Download progress is raised through the same OnHttpSendProgress event as uploads.
            OnHttpSendProgress(new HttpSendProgressEventArgs(bytesDownload, percentage, totalBytes));
        }

        private Uri BuildAuthorizeUrl(OAuth2AuthorizationFlow flow, string redirectUri = null, string state = null)
        {
            // The RestClient is used only to compose the full URI from ApiBaseUrl and the request;
            // nothing is sent.
            var request = _requestHelper.BuildOAuth2AuthorizeUrl(flow, _appKey, redirectUri, state);
            var client = new RestClient(ApiBaseUrl);
            var requestUri = client.BuildUri(request);

            return requestUri;
        }

        private Task<IRestResponse<MetaData>> GetMetaDataTask(string path, bool list, CancellationTokenSource tokenSource)
        {
            // Awaitable metadata call; list has the same meaning as in GetMetaData.
            var request = _requestHelper.CreateMetadataRequest(path, Root, list);
            return ExecuteTaskAsync<MetaData>(request, ApiBaseUrl, tokenSource);
        }

        private async Task<IRestResponse<MetaData>> GetMetaDataTaskRecursively(string path, CancellationTokenSource tokenSource)
        {
            // Lists a folder and recurses, one request at a time, into each child folder. Each
            // child folder's Bytes and Contents are replaced by its subtree's values, and the
            // parent's Bytes becomes the sum of its children. Example: a.txt (100) plus sub/
            // holding b.txt (50) gives sub 50 and parent 150.
            var request = _requestHelper.CreateMetadataRequest(path, Root, true);
            var response = await ExecuteTaskAsync<MetaData>(request, ApiBaseUrl, tokenSource);
            if (!RestSharpHelper.IsSuccess(response))
            {
                return response;
            }

            // 递归子目录文件
            var metaData = response.Data;
            long totalSize = 0;
            if (metaData != null && metaData.Is_Dir && metaData.Contents != null && metaData.Contents.Any())
            {
                foreach (var child in metaData.Contents)
                {
                    if (child.Is_Dir)
                    {
                        var childResponse = await GetMetaDataTaskRecursively(child.Path, tokenSource);
                        if (!RestSharpHelper.IsSuccess(childResponse))
                        {
                            // 发生错误了，将数据置空
                            childResponse.Data = null;
                            // The first failing child ends the whole walk; its failed response is
                            // returned in place of the parent's.
                            return childResponse;
                        }

                        var childMetaData = childResponse.Data;
                        if (childMetaData != null)
                        {
                            // Child Bytes are overwritten before being added, so the parent total
                            // includes nested files at every depth.
                            child.Bytes = childMetaData.Bytes;
                            child.Contents = childMetaData.Contents;
                        }
                    }

                    // 累加总大小
                    totalSize = totalSize + child.Bytes;
                }

                //将总大小作为父目录大小
                metaData.Bytes = totalSize;
            }

            return response;
        }
        private async Task<IRestResponse> GetFileContinueTask(string path, string savePath, bool useResponseSize, string rev, CancellationTokenSource tokenSource)
        {
            var fileInfo = new FileInfo(savePath);
            DirectoryInfo dir = fileInfo.Directory;
            if (!dir.Exists)
            {
                dir.Create();
            }

            using (var fs = new FileStream(fileInfo.FullName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                long totalLength = 0;
                var request = _requestHelper.CreateGetFileRequest(path, Root);
                request.AdvancedResponseWriter = (stream, httpResponse) =>
                {
                    totalLength = httpResponse.ContentLength;

                    Log("GetFileContinueTask start write");

                    if (useResponseSize)
                        BeginDownload(Math.Max(httpResponse.ContentLength, 0));

                    Log("GetFileContinueTask writting ");
                    ProcessResponseStream(fs, stream, tokenSource == null ? CancellationToken.None : tokenSource.Token);

                    Log("GetFileContinueTask write finish");
                };
                var response = await ExecuteTaskAsync(request, ApiContentBaseUrl, tokenSource);
                int maxRetry = 5;
                int currentRetry = 0;
                while (!RestSharpHelper.IsSuccess(response)
                    && (response.ResponseStatus != ResponseStatus.Aborted)
                    && (response.ResponseStatus != ResponseStatus.Completed)
                    && totalLength > 0
                    && currentRetry++ < maxRetry)
                {
                    Log("GetFileContinueTask occur an error, retry...");

                    await Task.Delay(3 * 1000);
                    response = await GetFileTask(path, fs, fs.Position, totalLength, rev, tokenSource);
                }

                if (useResponseSize)
                    EndDownload();

                return response;
            }
        }

        /// <summary>
        /// Awaitable ranged resume request. Its writer shares the save stream, so the bytes are
        /// appended after those already written.
        /// </summary>
        private Task<IRestResponse> GetFileTask(string path, Stream saveStream, long startByte, long endByte, string rev, CancellationTokenSource tokenSource)
        {
            var request = _requestHelper.CreateGetFileRequest(path, Root, startByte, endByte, rev);
            request.AdvancedResponseWriter = (stream, httpResponse) =>
            {
                ProcessResponseStream(saveStream, stream, tokenSource == null ? CancellationToken.None : tokenSource.Token);
            };

            return ExecuteTaskAsync(request, ApiContentBaseUrl, tokenSource);
        }

        /// <summary>
        /// Awaitable move under the current Root.
        /// </summary>
        private Task<IRestResponse<MetaData>> MoveTask(string fromPath, string toPath, CancellationTokenSource tokenSource)
        {
            var request = _requestHelper.CreateMoveFileRequest(fromPath, toPath, Root);

            return ExecuteTaskAsync<MetaData>(request, ApiBaseUrl, tokenSource);
        }

        /// <summary>
        /// Awaitable delete under the current Root.
        /// </summary>
        private Task<IRestResponse<MetaData>> DeleteTask(string path, CancellationTokenSource tokenSource)
        {
            var request = _requestHelper.CreateDeleteFileRequest(path, Root);

            return ExecuteTaskAsync<MetaData>(request, ApiBaseUrl, tokenSource);
        }
        private async Task<IRestResponse<MetaData>> UploadFilePUTTask(string path, string uploadFilePath, bool overwrite, string parentRevision, CancellationTokenSource tokenSource)
        {
            Log("Enter UploadFilePUTTask: {0}", uploadFilePath);

            if (!File.Exists(uploadFilePath))
            {
                throw new InvalidOperationException(string.Format(@"Upload file {0} not exist.", uploadFilePath));
            }

            IRestResponse<MetaData> response;
            var fileInfo = new FileInfo(uploadFilePath);
            // The await sits inside the using block because the body writer reads readStream while
            // the request runs; the file is closed only after the response arrives.
            using (var readStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                response = await UploadFilePUTTask(path, readStream, overwrite, parentRevision, tokenSource);
            }

            Log("Leave UploadFilePUTTask {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return response;
        }

        private async Task<IRestResponse<MetaData>> UploadFilePUTTask(string path, Stream readStream, bool overwrite, string parentRevision, CancellationTokenSource tokenSource)
        {
            Log("Enter UploadFilePUTTask 1: {0}", path);

            long length = readStream.Length;
            // The cancellation token reaches the copy loop, so cancelling also stops writing body
            // bytes.
            var request = _requestHelper.CreateUploadFilePutRequest(path, stream => ProcessUploadStream(readStream, stream, 0, length, tokenSource == null ? CancellationToken.None : tokenSource.Token), length, Root, overwrite, parentRevision);

            var response = await ExecuteTaskAsync<MetaData>(request, ApiContentBaseUrl, tokenSource);

            Log("Leave UploadFilePUTTask1 {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            return response;
        }

        private async Task<IRestResponse<MetaData>> ChunkedUploadTask(string path, string uploadFilePath, bool overwrite, string parentRevision, CancellationTokenSource tokenSource)
        {
            Log("Enter ChunkedUploadTask");

            if (!File.Exists(uploadFilePath))
            {
                throw new InvalidOperationException(string.Format(@"Upload file {0} not exist.", uploadFilePath));
            }

            var fileInfo = new FileInfo(uploadFilePath);
            // The stream stays open across the awaited chunked session for the same reason as in
            // UploadFilePUTTask.
            using (var readStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var response = await ChunkedUploadTask(path, readStream, readStream.Length, overwrite, parentRevision, tokenSource);

                Log("Leave ChunkedUploadTask {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

                return response;
            }
        }
        private async Task<IRestResponse<MetaData>> ChunkedUploadTask(string path, Stream readStream, long length, bool overwrite, string parentRevision, CancellationTokenSource tokenSource)
        {
            Log("begain ChunkedUploadTask: path={0} length={1}", path, length);

            // Awaitable twin of ChunkedUpload with identical offset, seek-back and 5-retry rules;
            // the 3-second pause is awaited.
            var startPosition = readStream.Position;
            var totalLength = length;
            long sendLength = Math.Min(StartChunkSize, totalLength);
            int maxRetry = 5;
            int currentRetry = 0;

            var startResponse = await StartChunkedUploadTask(readStream, sendLength, tokenSource);
            if (!RestSharpHelper.IsSuccess(startResponse))
            {
                return RestSharpHelper.Generic<MetaData>(startResponse);
            }

            Log("continue ChunkedUploadTask");

            ChunkedUpload state = startResponse.Data;

            sendLength = Math.Min(ChunkSize, totalLength - state.Offset);
            while (sendLength > 0)
            {
                var appendResponse = await AppendChunkedUploadTask(state, readStream, sendLength, tokenSource);
                if (RestSharpHelper.IsSuccess(appendResponse))
                {
                    state = appendResponse.Data;
                    sendLength = Math.Min(ChunkSize, totalLength - state.Offset);
                    currentRetry = 0;
                }
                else
                {
                    if (appendResponse.ResponseStatus == ResponseStatus.Aborted)
                    {
                        return RestSharpHelper.Generic<MetaData>(appendResponse);
                    }
                    else if (appendResponse.ResponseStatus == ResponseStatus.Completed && !RestSharpHelper.IsSuccess(appendResponse.StatusCode))
                    {
                        return RestSharpHelper.Generic<MetaData>(appendResponse);
                    }
                    else
                    {
                        readStream.Seek(startPosition + state.Offset, SeekOrigin.Begin);

                        if (currentRetry >= maxRetry) //当重试次数大于5时
                        {
                            return RestSharpHelper.Generic<MetaData>(appendResponse);
                        }

                        currentRetry++;

                        Log(string.Format("ChunkedUploadTask occur an error:{0}, retry {1}...", appendResponse.StatusCode, currentRetry));

                        await Task.Delay(3 * 1000);
                    }
                }
            }

            Log("finish ChunkedUploadTask");
            var result = await CommitChunkedUploadTask(state, path, overwrite, parentRevision, tokenSource);
            Log("leave ChunkedUploadTask:");
            return result;
        }

        private Task<IRestResponse<ChunkedUpload>> StartChunkedUploadTask(Stream readStream, long length, CancellationTokenSource tokenSource)
        {
            // Opens the session with the caller's token reaching the copy loop.
            var request = _requestHelper.CreateChunkedUploadRequest(stream => ProcessUploadStream(readStream, stream, 0, length, tokenSource == null ? CancellationToken.None : tokenSource.Token), length);

            return ExecuteTaskAsync<ChunkedUpload>(request, ApiContentBaseUrl, tokenSource);
        }

        private Task<IRestResponse<ChunkedUpload>> AppendChunkedUploadTask(ChunkedUpload upload, Stream readStream, long length, CancellationTokenSource tokenSource)
        {
            // As in AppendChunkedUpload, upload.Offset only sets where the loop's counters start.
            var request = _requestHelper.CreateAppendChunkedUploadRequest(upload, stream => ProcessUploadStream(readStream, stream, upload.Offset, length, tokenSource == null ? CancellationToken.None : tokenSource.Token), length);

            return ExecuteTaskAsync<ChunkedUpload>(request, ApiContentBaseUrl, tokenSource);
        }

        private Task<IRestResponse<MetaData>> CommitChunkedUploadTask(ChunkedUpload upload, string path, bool overwrite, string parentRevision, CancellationTokenSource tokenSource)
        {
            // Commits the session to path under Root, with the token source attached to the
            // request.
            var request = _requestHelper.CreateCommitChunkedUploadRequest(upload, path, Root, overwrite, parentRevision);

            return ExecuteTaskAsync<MetaData>(request, ApiContentBaseUrl, tokenSource);
        }
    }
}
