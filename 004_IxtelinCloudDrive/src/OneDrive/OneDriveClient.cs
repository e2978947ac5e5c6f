/*
 * Talks to OneDrive over REST, addressing items by path under the drive root, and overrides the
 * base client's Inner... hooks. Each blocking form runs its async form through DriveHelper.Run.
 * Each async operation builds a request with ItemResource and sends it with ExecuteTaskAsync.
 * Listing walks folders recursively, and directory download reuses that listed tree. Uploads pick
 * either a single PUT or a fragmented upload session by file size, and a directory upload fills a
 * temporary folder that then replaces the target. One _progress object spans each transfer, opened
 * with Begin and closed with End.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using RestSharp;
using Ixtelin.CloudDrive.InterfaceDefine;
using Ixtelin.CloudDrive.OneDrive.Helpers;
using Ixtelin.CloudDrive.OneDrive.Models;
using Ixtelin.CloudDrive.Properties;
using Ixtelin.CloudDrive.ToolKit;

namespace Ixtelin.CloudDrive.OneDrive
{
    /// <summary>
    /// OneDrive (REST API v1.0, items addressed by path under the drive root). Login is the Live
    /// desktop OAuth2 code flow in the login window; the access token is refreshed when the account
    /// info call finds it expired.
    /// </summary>
    public class OneDriveClient : BaseClient
    {
        /// <summary>
        /// Space-separated scope list sent in the authorize request.
        /// </summary>
        private const string Scope = "onedrive.readwrite wl.offline_access";

        private readonly string _appKey;
        private readonly string _appSecret;
        private readonly string _callbackUri;
        /// <summary>
        /// One progress tracker serves every transfer of this client, with OnHttpSendProgress as
        /// its callback; it holds a single Begin/End span at a time.
        /// </summary>
        private readonly TransferProgress _progress;

        /// <summary>
        /// Files up to this many bytes (4 × 1024 × 1024 = 4,194,304) go in a single PUT, and larger
        /// ones through an upload session; a file of exactly this size still counts as small.
        /// </summary>
        private long _uploadStrategyDividingSize = 4 * 1024 * 1024; //默认4M, 以上用上传会话
        /// <summary>
        /// 10 × 320 × 1024 = 3,276,800 bytes per fragment. The value must be positive, because with
        /// zero each fragment would be empty and the upload loop would never advance.
        /// </summary>
        private long _fragmentSize = 10 * 320 * 1024; //分块须为320K的倍数

        public OneDriveClient(string appKey, string appSecret, string callbackUri)
            : base()
        {
            _appKey = appKey;
            _appSecret = appSecret;
            _callbackUri = callbackUri;
            _progress = new TransferProgress(OnHttpSendProgress);
        }

        private static string ApiBaseUrl { get { return Settings.Default.OneDriveApiBaseUrl; } }
        private static string LoginBaseUrl { get { return Settings.Default.OneDriveLoginBaseUrl; } }

        public long UploadStrategyDividingSize
        {
            get { return _uploadStrategyDividingSize; }
            set { _uploadStrategyDividingSize = value; }
        }

        public long FragmentSize
        {
            get { return _fragmentSize; }
            set { _fragmentSize = value; }
        }

        protected override string CookieKey
        {
            get { return "live.com"; }
        }

        #region Login
        /// <summary>
        /// Returns the stored pair at once when an access token is already set. Otherwise it opens
        /// the login window on the authorize URL and waits for the browser to reach the callback
        /// URI. It then reads the code or error from that URL's query and trades the code for
        /// tokens at TokenUrl.
        /// </summary>
        protected override LoginResult InnerLogin()
        {
            if (!string.IsNullOrEmpty(Token))
                return new LoginResult(CustomErrorCodeEnum.Success, 0, null, null, Token, RefreshToken);

            var request = new RestRequest("oauth20_authorize.srf", Method.GET);
            request.AddQueryParameter("client_id", _appKey);
            request.AddQueryParameter("scope", Scope);
            // Code.ToString().ToLower() gives "code", the response type of the authorization-code
            // flow.
            request.AddQueryParameter("response_type", OAuth20TokenFlows.Code.ToString().ToLower());
            request.AddQueryParameter("redirect_uri", _callbackUri);
            var url = new RestClient(LoginBaseUrl).BuildUri(request);

            string code = null;
            string error = null;
            // Uses the configured window size when one is set, else the view's default.
            var vc = this.ContentWinSize.IsEmpty ? new ViewController() : new ViewController(this.ContentWinSize);
            // Fires on every frame load, but acts only on the callback URI. The match is a
            // case-insensitive prefix test, so the query string after the URI still matches.
            vc.OAuthWebBrowser.FrameLoadStart += (s, e) =>
            {
                if (e.Url.StartsWith(_callbackUri, StringComparison.OrdinalIgnoreCase))
                {
                    var query = HttpUtility.ParseQueryString(new Uri(e.Url).Query);
                    code = query["code"];
                    // The readable error_description is preferred over the bare error code; both
                    // are null when access was granted.
                    error = query["error_description"] ?? query["error"];
                    // The close is queued on the window's dispatcher, and ShowDialog below returns
                    // once it runs.
                    vc.OAuthWindow.Dispatcher.BeginInvoke(new Action(() => vc.OAuthWindow.Close()));
                }
            };
            vc.OAuthWebBrowser.Address = url.AbsoluteUri;
            // Blocks until the window closes, whether by the handler above or by the user; code
            // and error are read only after that.
            vc.OAuthWindow.ShowDialog();
            DeleteCookie();

            // An error from the provider wins over a code. A window the user closed leaves both
            // null and ends as UnknowError.
            if (!string.IsNullOrEmpty(error))
                return new LoginResult(CustomErrorCodeEnum.HttpError, 0, error, null, string.Empty, string.Empty);
            if (string.IsNullOrEmpty(code))
                return new LoginResult(CustomErrorCodeEnum.UnknowError, 0, "Get authorize result failed", null, string.Empty, string.Empty);

            // Exchanges the one-time code for the token pair; the redirect URI must match the one
            // sent to the authorize endpoint.
            return DriveHelper.RequestToken(TokenUrl, null,
                DriveHelper.Pair("client_id", _appKey), DriveHelper.Pair("client_secret", _appSecret), DriveHelper.Pair("redirect_uri", _callbackUri),
                DriveHelper.Pair("code", code), DriveHelper.Pair("grant_type", "authorization_code"));
        }

        protected override Task<LoginResult> InnerLoginAsync()
        {
            // Runs the whole interactive login on the calling thread and wraps its result in an
            // already completed task.
            return Task.FromResult(InnerLogin());
        }

        /// <summary>
        /// TrimEnd keeps the joined URL from getting a double slash when the configured base ends
        /// with '/'.
        /// </summary>
        private static string TokenUrl { get { return LoginBaseUrl.TrimEnd('/') + "/oauth20_token.srf"; } }

        /// <summary>
        /// Gets a new access token with the refresh token and tells the listeners of OnTokenChanged.
        /// </summary>
        private async Task<bool> RefreshAccessTokenAsync()
        {
            // Without a refresh token nothing can be renewed, so the caller keeps its 401 answer.
            if (string.IsNullOrEmpty(RefreshToken))
                return false;
            // The lambda captures this local copy, so the background request uses the value read
            // here.
            var refreshToken = RefreshToken;
            var result = await Task.Run(() => DriveHelper.RequestToken(TokenUrl, refreshToken,
                DriveHelper.Pair("client_id", _appKey), DriveHelper.Pair("client_secret", _appSecret), DriveHelper.Pair("redirect_uri", _callbackUri),
                DriveHelper.Pair("refresh_token", refreshToken), DriveHelper.Pair("grant_type", "refresh_token")));
            if (result.CustomErrorCode != CustomErrorCodeEnum.Success)
                return false;
            // Stores the new pair before raising the event.
            SetToken(result.Token, result.RefreshToken);
            RaiseTokenRefeshEvent(result.Token, result.RefreshToken);
            return true;
        }
        #endregion

        #region Synchronous forms
        protected override AccountInfoResult InnerGetAccountInfo()
        {
            // Each blocking form passes a null token source to its async form and hands the call
            // to DriveHelper.Run for the result.
            return DriveHelper.Run(() => InnerGetAccountInfoAsync(null));
        }

        protected override MetaFileInfoResult InnerGetMetaFileInfo(string filePath)
        {
            return DriveHelper.Run(() => InnerGetMetaFileInfoAsync(filePath, null));
        }

        protected override SyncFilesResult InnerUploadFile(string cloudPath, string localPath)
        {
            return DriveHelper.Run(() => InnerUploadFileAsync(cloudPath, localPath, null));
        }

        protected override SyncFilesResult InnerUploadDirectory(string cloudPath, string localPath)
        {
            return DriveHelper.Run(() => InnerUploadDirectoryAsync(cloudPath, localPath, null));
        }

        protected override SyncFilesResult InnerDownloadFile(string cloudPath, string localPath)
        {
            return DriveHelper.Run(() => InnerDownloadFileAsync(cloudPath, localPath, null));
        }

        protected override SyncFilesResult InnerDownloadDirectory(string cloudPath, string localPath)
        {
            return DriveHelper.Run(() => InnerDownloadDirectoryAsync(cloudPath, localPath, null));
        }

        protected override DeleteFileResult InnerDeleteFile(string cloudPath)
        {
            return DriveHelper.Run(() => InnerDeleteFileAsync(cloudPath, null));
        }
        #endregion

        #region GetAccountInfo
        protected override async Task<AccountInfoResult> InnerGetAccountInfoAsync(CancellationTokenSource tokenSource)
        {
            Log("Enter InnerGetAccountInfoAsync");

            var response = await ExecuteTaskAsync(new RestRequest("drive", Method.GET), ApiBaseUrl, tokenSource);
            // Only this call handles an expired token. After a 401, a successful refresh resends a
            // fresh request once with the new token. A failed refresh, or any other status, keeps
            // the first answer.
            if (response.StatusCode == HttpStatusCode.Unauthorized && await RefreshAccessTokenAsync())
            {
                response = await ExecuteTaskAsync(new RestRequest("drive", Method.GET), ApiBaseUrl, tokenSource);
            }

            Log("Leave InnerGetAccountInfoAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            // Error fields come from the HTTP answer. The quota numbers are filled only when the
            // body parses and has a quota object; otherwise the sizes keep their defaults.
            var result = RestSharpHelper.ToResult<AccountInfoResult>(response);
            var drive = DriveHelper.Deserialize<DriveQuotaInfo>(response);
            if (drive != null && drive.quota != null)
            {
                result.TotalSpace = drive.quota.total;
                result.UsedSpace = drive.quota.used;
                result.FreeSpace = drive.quota.remaining;
            }
            return result;
        }
        #endregion

        #region GetMetaFileInfo(s)
        protected override async Task<MetaFileInfoResult> InnerGetMetaFileInfoAsync(string filePath, CancellationTokenSource tokenSource)
        {
            var response = await ExecuteTaskAsync(new RestRequest(ItemResource(filePath), Method.GET), ApiBaseUrl, tokenSource);
            var result = RestSharpHelper.ToResult<MetaFileInfoResult>(response);
            var item = DriveHelper.Deserialize<FileMetadata>(response);
            // When the body doesn't parse, as with an error answer, only the error fields from
            // ToResult are set.
            if (item != null)
            {
                result.FilePath = DriveHelper.Normalize(filePath);
                result.DownloadURL = result.FilePath; //DownloadURL is filePath
                result.IsDir = item.folder != null;
                result.FileSize = item.size;
            }
            return result;
        }

        protected override async Task<MetaFileInfosResult> InnerGetChildMetaFileInfosAsync(string parentPath, CancellationTokenSource tokenSource)
        {
            var children = new List<MetaFileInfo>();
            var response = await ListAsync(DriveHelper.Normalize(parentPath), children, tokenSource);
            var result = RestSharpHelper.ToResult<MetaFileInfosResult>(response);
            // Children are attached only on success, so entries gathered before a failing
            // subfolder are dropped.
            if (result.CustomErrorCode == CustomErrorCodeEnum.Success)
            {
                result.MetaFileInfos = children;
            }
            return result;
        }

        /// <summary>
        /// Adds the children of the folder to the list, each folder with its own children and the sum
        /// of their sizes; returns the first failed answer, else the folder's.
        /// </summary>
        private async Task<IRestResponse> ListAsync(string path, List<MetaFileInfo> list, CancellationTokenSource tokenSource)
        {
            var response = await ExecuteTaskAsync(new RestRequest(ItemResource(path, "children"), Method.GET), ApiBaseUrl, tokenSource);
            var items = DriveHelper.Deserialize<FileMetadatas>(response);
            // An answer without a parseable value list is returned as it is, and nothing is added
            // to the list.
            if (items == null || items.value == null)
            {
                return response;
            }
            foreach (var item in items.value)
            {
                // Child paths are joined with '/', so path should come from DriveHelper.Normalize.
                // For example, "/docs" and "a.txt" give "/docs/a.txt", used both as path and as
                // DownloadURL.
                var info = new MetaFileInfo()
                {
                    FilePath = path + "/" + item.name,
                    FileName = item.name,
                    DownloadURL = path + "/" + item.name,
                    IsDir = item.folder != null,
                    FileSize = item.size,
                };
                if (info.IsDir)
                {
                    // The recursion fills info.Children in place. The first failing subfolder
                    // answer ends the whole walk and passes up unchanged.
                    var childResponse = await ListAsync(info.FilePath, info.Children, tokenSource);
                    if (!RestSharpHelper.IsSuccess(childResponse))
                    {
                        return childResponse;
                    }
                    // A folder's size becomes the sum of its listed children, replacing the
                    // service's figure; children of 100 and 250 bytes give 350.
                    info.FileSize = info.Children.Sum(child => child.FileSize);
                }
                // A folder is added only after its whole subtree listed without error.
                list.Add(info);
            }
            return response;
        }
        #endregion

        #region Upload
        protected override async Task<SyncFilesResult> InnerUploadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            // Progress spans the local file's length; FileInfo.Length throws FileNotFoundException
            // for a missing file before anything is sent.
            _progress.Begin(new FileInfo(localPath).Length);
            var response = await UploadAsync(DriveHelper.Normalize(cloudPath), localPath, tokenSource);
            _progress.End();

            return RestSharpHelper.ToResult<SyncFilesResult>(response);
        }

        /// <summary>
        /// Uploads the directory's files under "cloudPath_tmp", then puts that folder in the place of
        /// cloudPath; on failure the temporary folder is deleted and the cloud copy stays as it was.
        /// </summary>
        protected override async Task<SyncFilesResult> InnerUploadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerUploadDirectoryAsync");

            var dir = new DirectoryInfo(localPath);
            // A missing local folder throws rather than returning a failed result.
            if (!dir.Exists)
            {
                throw new InvalidOperationException(string.Format("Directory no exist: {0}", localPath));
            }
            cloudPath = DriveHelper.Normalize(cloudPath);
            // For example, "/photos" is uploaded first into "/photos_tmp".
            var tmpCloudPath = cloudPath + "_tmp";

            // One progress span covers the total bytes of the tree, across all its files.
            _progress.Begin(await dir.SizeTask());
            IRestResponse response = null;
            foreach (var file in dir.EnumerateFiles("*", SearchOption.AllDirectories))
            {
                // Gives the path below the local root; for example, root C:\data and file
                // C:\data\a\b.txt give \a\b.txt, which is normalized and appended to the temporary
                // path.
                var relative = file.FullName.Substring(dir.FullName.Length);
                response = await UploadAsync(tmpCloudPath + DriveHelper.Normalize(relative), file.FullName, tokenSource);
                if (!RestSharpHelper.IsSuccess(response))
                {
                    // Stops at the first failed file; the files already sent go away with the
                    // temporary folder.
                    break;
                }
            }

            // The swap happens only after every file succeeded. The old target is deleted without
            // checking the answer, then the temporary folder is moved into its place, and the
            // move's answer becomes the result. Both calls pass a null token source. An empty tree
            // leaves response null and takes the else branch.
            if (response != null && RestSharpHelper.IsSuccess(response))
            {
                await DeleteAsync(cloudPath, null);
                response = await MoveAsync(tmpCloudPath, cloudPath, null);
            }
            else
            {
                await DeleteAsync(tmpCloudPath, null);
            }
            _progress.End();

            Log("Leave InnerUploadDirectoryAsync {0} {1}", response == null ? "no file" : response.ResponseStatus.ToString(), response == null ? "" : response.StatusCode.ToString());
            // A tree with no files yields NotFound with a message instead of an HTTP-based result.
            return response == null ? new SyncFilesResult(CustomErrorCodeEnum.NotFound, 0, "No file in " + localPath, null) : RestSharpHelper.ToResult<SyncFilesResult>(response);
        }

        /// <summary>
        /// Small files go in one PUT; larger ones through an upload session, fragment by fragment,
        /// a fragment sent again when the connection broke.
        /// </summary>
        private async Task<IRestResponse> UploadAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            // One stream stays open across all fragments and retries; FileShare.Read lets others
            // read the file meanwhile.
            using (var stream = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // With the default limit, a 3 MB file goes in one PUT and a 10 MB file opens a
                // session.
                if (stream.Length <= UploadStrategyDividingSize)
                {
                    var request = new RestRequest(ItemResource(cloudPath, "content"), Method.PUT);
                    // Asks the service to overwrite an existing item of the same name.
                    request.AddQueryParameter("@name.conflictBehavior", "replace");
                    request.AddParameter("application/octet-stream", DriveHelper.Read(stream, stream.Length, _progress, tokenSource), ParameterType.RequestBody);
                    return await ExecuteTaskAsync(request, ApiBaseUrl, tokenSource);
                }

                var sessionRequest = new RestRequest(ItemResource(cloudPath, "upload.createSession"), Method.POST);
                // Session creation carries the same replace rule, inside an item object.
                DriveHelper.AddJson(sessionRequest, new { item = new Dictionary<string, string>() { { "@name.conflictBehavior", "replace" } } });
                IRestResponse response = await ExecuteTaskAsync(sessionRequest, ApiBaseUrl, tokenSource);
                var session = DriveHelper.Deserialize<CreateUploadSessionResult>(response);
                // A successful answer without an uploadUrl is marked as an error with a message,
                // so callers checking it see a failure.
                if (session == null || string.IsNullOrEmpty(session.uploadUrl))
                {
                    if (RestSharpHelper.IsSuccess(response))
                    {
                        response.ResponseStatus = ResponseStatus.Error;
                        response.ErrorMessage = "No upload session in the answer";
                    }
                    return response;
                }

                // Fragments go to the session's uploadUrl instead of ApiBaseUrl, and offset counts
                // the bytes already accepted.
                long offset = 0;
                int retry = 0;
                while (offset < stream.Length)
                {
                    // A 10,000,000-byte file with 3,276,800-byte fragments sends 0-3276799,
                    // 3276800-6553599 and 6553600-9830399, then a last 169,600-byte piece,
                    // 9830400-9999999. The range end is inclusive, hence the -1.
                    long length = Math.Min(FragmentSize, stream.Length - offset);
                    // A failed try has already read the fragment, so seeking back lets a retry
                    // read the same bytes from offset again.
                    stream.Seek(offset, SeekOrigin.Begin);
                    var request = new RestRequest(Method.PUT);
                    request.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", offset, offset + length - 1, stream.Length));
                    request.AddParameter("application/octet-stream", DriveHelper.Read(stream, length, _progress, tokenSource), ParameterType.RequestBody);
                    response = await ExecuteTaskAsync(request, session.uploadUrl, tokenSource);
                    if (RestSharpHelper.IsSuccess(response))
                    {
                        offset += length;
                        // retry counts the failures of the current fragment and starts over after
                        // each success.
                        retry = 0;
                    }
                    else if (!await DriveHelper.RetryAsync(response, retry++))
                    {
                        // Gives up when DriveHelper.RetryAsync, given this answer and the attempt
                        // count, declines; otherwise the same fragment is sent again.
                        return response;
                    }
                }
                // The answer to the last fragment stands for the whole upload.
                return response;
            }
        }
        #endregion

        #region Download
        protected override async Task<SyncFilesResult> InnerDownloadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerDownloadFileAsync");

            // localPath names a folder, and the saved file is named by
            // DriveHelper.Name(cloudPath).
            localPath = Path.Combine(localPath, DriveHelper.Name(cloudPath));
            // Passing true makes DownloadAsync open and close progress from the answer's content
            // length.
            var response = await DownloadAsync(DriveHelper.Normalize(cloudPath), localPath, true, tokenSource);

            Log("In InnerDownloadFileAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);
            return RestSharpHelper.ToResult<SyncFilesResult>(response);
        }

        protected override async Task<SyncFilesResult> InnerDownloadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            var children = new List<MetaFileInfo>();
            // The whole tree is listed before any file is fetched. Progress isn't opened for this
            // transfer, because the tree download passes false for useResponseSize.
            var response = await ListAsync(DriveHelper.Normalize(cloudPath), children, tokenSource);
            if (RestSharpHelper.IsSuccess(response))
            {
                // A null from DownloadTreeAsync means every file succeeded, and the listing's
                // answer then becomes the result.
                response = await DownloadTreeAsync(children, localPath, tokenSource) ?? response;
            }
            return RestSharpHelper.ToResult<SyncFilesResult>(response);
        }

        /// <summary>
        /// Downloads the listed files and folders into the local folder; returns the first failed
        /// answer, or null.
        /// </summary>
        private async Task<IRestResponse> DownloadTreeAsync(IEnumerable<MetaFileInfo> items, string localPath, CancellationTokenSource tokenSource)
        {
            // Creates the folder even when the listing is empty, so empty cloud folders appear
            // locally.
            Directory.CreateDirectory(localPath);
            foreach (var item in items)
            {
                var target = Path.Combine(localPath, item.FileName);
                // A subfolder recurses into a local folder of the same name, and a null result
                // from it counts as success.
                var response = item.IsDir
                    ? await DownloadTreeAsync(item.Children, target, tokenSource)
                    : await DownloadAsync(item.FilePath, target, false, tokenSource);
                if (response != null && !RestSharpHelper.IsSuccess(response))
                {
                    return response;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the file's content to savePath; when the connection breaks the download goes on from
        /// the bytes already written. A failed download leaves no file.
        /// </summary>
        private async Task<IRestResponse> DownloadAsync(string cloudPath, string savePath, bool useResponseSize, CancellationTokenSource tokenSource)
        {
            // Creates the parent folders first; FileMode.Create truncates any existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
            IRestResponse response;
            using (var fs = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                bool started = false;
                int retry = 0;
                // Repeats only while the answer failed, content had already begun, and
                // DriveHelper.RetryAsync allows another try. A failure before any content, such as
                // a 404, ends the loop at once.
                do
                {
                    var request = new RestRequest(ItemResource(cloudPath, "content"), Method.GET);
                    // After a broken transfer, the request asks only for the bytes past what was
                    // written. With 1,048,576 bytes saved, it sends "Range: bytes=1048576-".
                    if (fs.Position > 0)
                    {
                        request.AddHeader("Range", string.Format("bytes={0}-", fs.Position));
                    }
                    // Streams the body straight into the file instead of buffering it in the
                    // response.
                    request.AdvancedResponseWriter = (stream, httpResponse) =>
                    {
                        if (!RestSharpHelper.IsSuccess(httpResponse.StatusCode))
                        {
                            return; // an error answer is no part of the file
                        }
                        // Progress opens only on the first successful answer, so a resumed request
                        // doesn't restart it with the smaller remaining length.
                        if (!started && useResponseSize)
                        {
                            _progress.Begin(httpResponse.ContentLength);
                        }
                        started = true;
                        DriveHelper.Copy(stream, fs, _progress, tokenSource);
                    };
                    response = await ExecuteTaskAsync(request, ApiBaseUrl, tokenSource);
                }
                while (!RestSharpHelper.IsSuccess(response) && started && await DriveHelper.RetryAsync(response, retry++));

                // Closes progress only when this call opened it.
                if (useResponseSize)
                {
                    _progress.End();
                }
            }
            // Runs after the using block has closed the stream, so the file isn't held open while
            // it is deleted.
            if (!RestSharpHelper.IsSuccess(response))
            {
                File.Delete(savePath);
            }
            return response;
        }
        #endregion

        #region Delete & Move
        protected override async Task<DeleteFileResult> InnerDeleteFileAsync(string cloudPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerDeleteFileAsync");

            var response = await DeleteAsync(DriveHelper.Normalize(cloudPath), tokenSource);

            Log("Leave InnerDeleteFileAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);
            return RestSharpHelper.ToResult<DeleteFileResult>(response);
        }

        private Task<IRestResponse> DeleteAsync(string cloudPath, CancellationTokenSource tokenSource)
        {
            return ExecuteTaskAsync(new RestRequest(ItemResource(cloudPath), Method.DELETE), ApiBaseUrl, tokenSource);
        }

        private Task<IRestResponse> MoveAsync(string fromPath, string toPath, CancellationTokenSource tokenSource)
        {
            var request = new RestRequest(ItemResource(fromPath), Method.PATCH);
            // A PATCH that sets both parent and name moves and renames in one step; parent is sent
            // as the root-based path of toPath's parent.
            DriveHelper.AddJson(request, new { parentReference = new { path = "/drive/root:" + DriveHelper.Parent(toPath) }, name = DriveHelper.Name(toPath) });
            return ExecuteTaskAsync(request, ApiBaseUrl, tokenSource);
        }
        #endregion

        /// <summary>
        /// "drive/root:/a/b:" (or "drive/root" for the root), with "/action" after it.
        /// </summary>
        private static string ItemResource(string path, string action = null)
        {
            // An empty escaped path addresses the root itself, so "" with "children" gives
            // "drive/root/children". "/docs/a.txt" with "content" gives "drive/root:" + escaped
            // path + ":/content".
            var escaped = DriveHelper.Escape(path);
            var item = escaped.Length == 0 ? "drive/root" : "drive/root:" + escaped + ":";
            return action == null ? item : item + "/" + action;
        }
    }
}
