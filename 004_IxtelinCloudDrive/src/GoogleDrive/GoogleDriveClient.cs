/*
 * Each synchronous Inner method runs its async twin through DriveHelper.Run, so the async methods
 * hold all the logic. Cloud paths are resolved by FindAsync, one title query per segment starting
 * from "root", and listing, download, delete and move all begin with that lookup. Uploads first
 * make the parent folders, remove files of the same title, then send the file in ChunkSize pieces
 * to a resumable session, going on from the byte the server reports after a break. One
 * TransferProgress carries the progress of a whole file or directory upload, and of a single-file
 * download. API calls go through ExecuteAsync, which adds the developer key; upload sessions and
 * download addresses are called directly with their own absolute address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using Ixtelin.CloudDrive.GoogleDrive.Modes;
using Ixtelin.CloudDrive.InterfaceDefine;
using Ixtelin.CloudDrive.Properties;
using Ixtelin.CloudDrive.ToolKit;

namespace Ixtelin.CloudDrive.GoogleDrive
{
    /// <summary>
    /// Google Drive (REST API v2). Items are found by walking the titles from the root folder; files
    /// go up through resumable upload sessions. Login is the OAuth2 code flow with the out-of-band
    /// redirect (the code comes in the page title); the access token is refreshed when the account
    /// info call finds it expired.
    /// </summary>
    public class GoogleDriveClient : BaseClient
    {
        private const string Scope = "https://www.googleapis.com/auth/drive";
        /// <summary>
        /// Marks folders both when creating them and when reading listings, where an item is a
        /// folder only if its mimeType equals this value.
        /// </summary>
        private const string FolderMimeType = "application/vnd.google-apps.folder";
        /// <summary>
        /// Status of a resumable session that still lacks bytes; it is compared against the int
        /// value of StatusCode throughout.
        /// </summary>
        private const int ResumeIncomplete = 308;

        private readonly string _appKey;
        private readonly string _appSecret;
        /// <summary>
        /// Added as the "key" query parameter to API calls only when it is not empty.
        /// </summary>
        private readonly string _developerKey;
        private readonly string _callbackUri;
        /// <summary>
        /// Shared by every transfer of this client and bound to OnHttpSendProgress; Begin takes the
        /// expected byte total and End closes the transfer.
        /// </summary>
        private readonly TransferProgress _progress;

        private long _chunkSize = 8 * 1024 * 1024; //默认8M, 须为256K的倍数

        public GoogleDriveClient(string appKey, string appSecret, string developerKey, string callbackUri)
            : base()
        {
            _appKey = appKey;
            _appSecret = appSecret;
            _developerKey = developerKey;
            _callbackUri = callbackUri;
            _progress = new TransferProgress(OnHttpSendProgress);
        }

        private static string ApiBaseUrl { get { return Settings.Default.GoogleDriveApiBaseUrl; } }
        /// <summary>
        /// Both addresses are read from the settings on each use.
        /// </summary>
        private static string AccountsBaseUrl { get { return Settings.Default.GoogleAccountsBaseUrl; } }

        /// <summary>
        /// The setter takes any value; each PUT sends Math.Min(ChunkSize, bytes left), so a 20 MB
        /// file with 8 MB chunks goes up as 8, 8 and 4 MB.
        /// </summary>
        public long ChunkSize
        {
            get { return _chunkSize; }
            set { _chunkSize = value; }
        }

        protected override string CookieKey
        {
            get { return "google"; }
        }

        /// <summary>
        /// A 308 of an upload session is an answer (how far the upload got), not a redirect to follow.
        /// </summary>
        protected override void Authenticate(RestClient client)
        {
            base.Authenticate(client);
            // FollowRedirects is set after base.Authenticate so the base setup cannot turn it back
            // on.
            client.FollowRedirects = false;
        }

        #region Login
        protected override LoginResult InnerLogin()
        {
            // A stored token is returned as success without opening the window and without being
            // checked; an expired one is only noticed by the 401 in InnerGetAccountInfoAsync.
            if (!string.IsNullOrEmpty(Token))
                return new LoginResult(CustomErrorCodeEnum.Success, 0, null, null, Token, RefreshToken);

            var request = new RestRequest("o/oauth2/auth", Method.GET);
            request.AddQueryParameter("response_type", "code");
            request.AddQueryParameter("client_id", _appKey);
            request.AddQueryParameter("redirect_uri", _callbackUri);
            request.AddQueryParameter("scope", Scope);
            // BuildUri resolves "o/oauth2/auth" against the accounts address and appends the
            // query, giving
            // ".../o/oauth2/auth?response_type=code&client_id=...&redirect_uri=...&scope=...".
            var url = new RestClient(AccountsBaseUrl).BuildUri(request);

            // Written by the TitleChanged handler and read only after ShowDialog returns.
            string code = null;
            string error = null;
            // The window takes ContentWinSize when one is set, else the default size.
            var vc = this.ContentWinSize.IsEmpty ? new ViewController() : new ViewController(this.ContentWinSize);
            vc.OAuthWebBrowser.TitleChanged += (s, e) =>
            {
                // the out-of-band page is titled "Success code=..." or "Denied error=..."
                var title = e.NewValue as string ?? string.Empty;
                // Any other title, such as the sign-in pages on the way, leaves the window open.
                if (title.StartsWith("Success code="))
                    code = title.Substring("Success code=".Length);
                else if (title.StartsWith("Denied error="))
                    error = title.Substring("Denied error=".Length);
                else
                    return;
                // A WPF window may only be closed on its own thread, so the close is posted to its
                // Dispatcher; BeginInvoke does not wait for it.
                vc.OAuthWindow.Dispatcher.BeginInvoke(new Action(() => vc.OAuthWindow.Close()));
            };
            vc.OAuthWebBrowser.Address = url.AbsoluteUri;
            // ShowDialog blocks until the window closes, through the handler or by the user; a
            // user who closes it early leaves both code and error null.
            vc.OAuthWindow.ShowDialog();
            // Cookies are removed after each attempt, whatever its outcome.
            DeleteCookie();

            // A "Denied error=" title ends as HttpError with the error text; no title at all ends
            // as UnknowError below.
            if (!string.IsNullOrEmpty(error))
                return new LoginResult(CustomErrorCodeEnum.HttpError, 0, error, null, string.Empty, string.Empty);
            if (string.IsNullOrEmpty(code))
                return new LoginResult(CustomErrorCodeEnum.UnknowError, 0, "Get authorize result failed", null, string.Empty, string.Empty);

            // The redirect_uri sent with the code is the one used in the authorization request;
            // the second argument is null here, while RefreshAccessTokenAsync passes the current
            // refresh token.
            return DriveHelper.RequestToken(TokenUrl, null,
                DriveHelper.Pair("client_id", _appKey), DriveHelper.Pair("client_secret", _appSecret), DriveHelper.Pair("redirect_uri", _callbackUri),
                DriveHelper.Pair("code", code), DriveHelper.Pair("grant_type", "authorization_code"));
        }

        protected override Task<LoginResult> InnerLoginAsync()
        {
            // InnerLogin runs to the end on the calling thread before the completed task is
            // returned, so the dialog opens on the caller's thread rather than on the thread pool.
            return Task.FromResult(InnerLogin());
        }

        /// <summary>
        /// TrimEnd then "/o/oauth2/token" gives one slash whether or not the configured address
        /// ends with '/'.
        /// </summary>
        private static string TokenUrl { get { return AccountsBaseUrl.TrimEnd('/') + "/o/oauth2/token"; } }

        /// <summary>
        /// Gets a new access token with the refresh token and tells the listeners of OnTokenChanged.
        /// </summary>
        private async Task<bool> RefreshAccessTokenAsync()
        {
            // Without a refresh token nothing is asked and the caller keeps its 401 answer.
            if (string.IsNullOrEmpty(RefreshToken))
                return false;
            // The lambda below runs on the thread pool, so it uses this copy taken at call time.
            var refreshToken = RefreshToken;
            // RequestToken blocks, so Task.Run keeps the wait off the caller.
            var result = await Task.Run(() => DriveHelper.RequestToken(TokenUrl, refreshToken,
                DriveHelper.Pair("client_id", _appKey), DriveHelper.Pair("client_secret", _appSecret),
                DriveHelper.Pair("refresh_token", refreshToken), DriveHelper.Pair("grant_type", "refresh_token")));
            if (result.CustomErrorCode != CustomErrorCodeEnum.Success)
                return false;
            // SetToken comes first so the retried request uses the new token; the event then lets
            // listeners store the pair.
            SetToken(result.Token, result.RefreshToken);
            RaiseTokenRefeshEvent(result.Token, result.RefreshToken);
            return true;
        }
        #endregion

        #region Synchronous forms
        /// <summary>
        /// Each of these forms passes null as the token source.
        /// </summary>
        protected override AccountInfoResult InnerGetAccountInfo()
        {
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

            var response = await ExecuteAsync(new RestRequest("drive/v2/about", Method.GET), tokenSource);
            // Only this call refreshes on a 401 and tries once more; the other operations return a
            // 401 as a failure. The && means a refresh is asked only after a 401.
            if (response.StatusCode == HttpStatusCode.Unauthorized && await RefreshAccessTokenAsync())
            {
                // A new request is built because ExecuteAsync adds the key parameter to the
                // request it is given; resending the first one would carry the key twice.
                response = await ExecuteAsync(new RestRequest("drive/v2/about", Method.GET), tokenSource);
            }

            Log("Leave InnerGetAccountInfoAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);

            // The result code comes from the final answer; the space figures are filled only when
            // its body parses.
            var result = RestSharpHelper.ToResult<AccountInfoResult>(response);
            var about = DriveHelper.Deserialize<AboutMode>(response);
            if (about != null)
            {
                result.TotalSpace = about.quotaBytesTotal;
                result.UsedSpace = about.quotaBytesUsed;
                // 15 GB total and 4 GB used give 11 GB free; when the body does not parse, all
                // three keep their defaults.
                result.FreeSpace = result.TotalSpace - result.UsedSpace;
            }
            return result;
        }
        #endregion

        #region GetMetaFileInfo(s)
        protected override async Task<MetaFileInfoResult> InnerGetMetaFileInfoAsync(string filePath, CancellationTokenSource tokenSource)
        {
            var found = await FindAsync(filePath, tokenSource);
            // Copy moves over the lookup's error fields; the item fields below are filled only on
            // success, when children holds the one item found.
            var result = Copy(found, new MetaFileInfoResult());
            if (result.CustomErrorCode == CustomErrorCodeEnum.Success)
            {
                // An empty path resolves to FindAsync's starting item: "root", an empty title, no
                // download address, a folder.
                var item = found.children[0];
                result.FilePath = DriveHelper.Normalize(filePath);
                result.DownloadURL = item.DownloadUrl;
                result.IsDir = item.IsDire;
                result.FileSize = item.FileSize;
            }
            return result;
        }

        protected override async Task<MetaFileInfosResult> InnerGetChildMetaFileInfosAsync(string parentPath, CancellationTokenSource tokenSource)
        {
            var found = await FindAsync(parentPath, tokenSource);
            var children = new List<MetaFileInfo>();
            // step starts as the lookup and is replaced by the listing's result only when the
            // lookup succeeds, so the first failure is what the caller sees.
            BaseResult step = found;
            if (found.CustomErrorCode == CustomErrorCodeEnum.Success)
            {
                step = await ListAsync(found.children[0].ID, DriveHelper.Normalize(parentPath), children, tokenSource);
            }
            var result = Copy(step, new MetaFileInfosResult());
            if (result.CustomErrorCode == CustomErrorCodeEnum.Success)
            {
                // Children gathered before a failure are dropped; the list is attached only on
                // success.
                result.MetaFileInfos = children;
            }
            return result;
        }

        /// <summary>
        /// Adds the children of the folder to the list, each folder with its own children and the sum
        /// of their sizes; returns the first failed step, else the folder's listing.
        /// </summary>
        private async Task<BaseResult> ListAsync(string folderId, string path, List<MetaFileInfo> list, CancellationTokenSource tokenSource)
        {
            // The loop runs before the listing's code is checked, so a failed listing adds
            // whatever children its body held and is then returned as the result.
            var listing = await GetChildrenListAsync(folderId, null, tokenSource);
            foreach (var child in listing.children)
            {
                var info = new MetaFileInfo()
                {
                    FilePath = path + "/" + child.Title,
                    FileName = child.Title,
                    DownloadURL = child.DownloadUrl,
                    IsDir = child.IsDire,
                    FileSize = child.FileSize,
                };
                if (info.IsDir)
                {
                    // The folder's own children are listed into info.Children before the folder
                    // itself is added to the caller's list.
                    var step = await ListAsync(child.ID, info.FilePath, info.Children, tokenSource);
                    if (step.CustomErrorCode != CustomErrorCodeEnum.Success)
                    {
                        return step;
                    }
                    // A folder's size is the sum over its direct children, each folder already
                    // summed: a folder holding a 3-byte file and a subfolder of 5 bytes gets 8.
                    info.FileSize = info.Children.Sum(c => c.FileSize);
                }
                list.Add(info);
            }
            // On success this is the listing of this folder; a failure deeper down has already
            // been returned above.
            return listing;
        }

        /// <summary>
        /// The item at the path, walking the titles from the root folder: on success children holds
        /// it alone; a missing title gives NotFound.
        /// </summary>
        private async Task<ChildrenListResult> FindAsync(string path, CancellationTokenSource tokenSource)
        {
            // A made-up starting item: "root" is Drive's name for the root folder, and an empty
            // path returns this item as found.
            var current = new ChildrenInfo("root", null, string.Empty, true);
            foreach (var title in DriveHelper.Segments(path))
            {
                var listing = await GetChildrenListAsync(current.ID, title, tokenSource);
                if (listing.CustomErrorCode != CustomErrorCodeEnum.Success)
                {
                    return listing;
                }
                // When several items share a title, the first one in the answer is taken, file or
                // folder.
                current = listing.children.FirstOrDefault();
                if (current == null)
                {
                    return new ChildrenListResult(CustomErrorCodeEnum.NotFound, (int)HttpStatusCode.NotFound, "Not found: " + path, null);
                }
            }
            // A fresh success result holding only the last item reached, whatever the last listing
            // held.
            var found = new ChildrenListResult(CustomErrorCodeEnum.Success, (int)HttpStatusCode.OK, string.Empty, null);
            found.children.Add(current);
            return found;
        }

        /// <summary>
        /// The files and folders in the folder (those of the title alone when it is given).
        /// </summary>
        private async Task<ChildrenListResult> GetChildrenListAsync(string folderId, string title, CancellationTokenSource tokenSource)
        {
            // Trashed items are left out, so they neither match titles nor show in listings.
            var query = string.Format("'{0}' in parents and trashed = false", folderId);
            if (title != null)
            {
                // Backslashes are escaped before quotes so the backslashes added for quotes are
                // not doubled: a\b' becomes a\\b\'.
                query += string.Format(" and title = '{0}'", title.Replace("\\", "\\\\").Replace("'", "\\'"));
            }
            var request = new RestRequest("drive/v2/files", Method.GET);
            request.AddQueryParameter("q", query);
            // Only this one page of at most 1000 items is read.
            request.AddQueryParameter("maxResults", "1000");
            var response = await ExecuteAsync(request, tokenSource);

            // The code comes from the status alone, so it is set even when the body below gives no
            // items.
            var result = new ChildrenListResult(RestSharpHelper.ToErrorCode(response), (int)response.StatusCode, response.ErrorMessage, response.ErrorException);
            var answer = DriveHelper.Deserialize<JObject>(response);
            // A body that does not parse, or has no "items", gives an empty children list.
            foreach (var item in answer == null ? Enumerable.Empty<JToken>() : answer["items"] ?? new JArray())
            {
                // fileSize is absent for folders, and any absent size counts as 0.
                result.children.Add(new ChildrenInfo((string)item["id"], (string)item["downloadUrl"], (string)item["title"], (string)item["mimeType"] == FolderMimeType)
                {
                    FileSize = (long?)item["fileSize"] ?? 0
                });
            }
            return result;
        }
        #endregion

        #region Upload
        protected override async Task<SyncFilesResult> InnerUploadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            // FileInfo.Length throws when the local file is missing, before any request is made.
            _progress.Begin(new FileInfo(localPath).Length);
            var step = await UploadAsync(DriveHelper.Normalize(cloudPath), localPath, tokenSource);
            _progress.End();

            // Only the error fields of the upload's step reach the result.
            return Copy(step, new SyncFilesResult());
        }

        /// <summary>
        /// Uploads the directory's files under "cloudPath_tmp", then puts that folder in the place of
        /// cloudPath; on failure the temporary folder is deleted and the cloud copy stays as it was.
        /// </summary>
        protected override async Task<SyncFilesResult> InnerUploadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerUploadDirectoryAsync");

            // A missing local directory throws instead of returning a failed result.
            var dir = new DirectoryInfo(localPath);
            if (!dir.Exists)
            {
                throw new InvalidOperationException(string.Format("Directory no exist: {0}", localPath));
            }
            cloudPath = DriveHelper.Normalize(cloudPath);
            // A cloud path normalized to "/A/B" puts the files under "/A/B_tmp" first.
            var tmpCloudPath = cloudPath + "_tmp";

            // The total is the size of the whole directory, so progress runs across all its files.
            _progress.Begin(await dir.SizeTask());
            BaseResult step = null;
            foreach (var file in dir.EnumerateFiles("*", SearchOption.AllDirectories))
            {
                // With directory C:\D, file C:\D\sub\f.txt gives "\sub\f.txt", which Normalize
                // turns into the path below the temporary folder.
                var relative = file.FullName.Substring(dir.FullName.Length);
                step = await UploadAsync(tmpCloudPath + DriveHelper.Normalize(relative), file.FullName, tokenSource);
                // The first failed file stops the loop; later files are not tried.
                if (step.CustomErrorCode != CustomErrorCodeEnum.Success)
                {
                    break;
                }
            }

            // A directory with no files leaves step null, so the else branch deletes a temporary
            // folder that was never made and its NotFound is ignored.
            if (step != null && step.CustomErrorCode == CustomErrorCodeEnum.Success)
            {
                // The old copy's delete result is ignored, so a first upload with nothing at
                // cloudPath goes on to the move; both calls get null instead of the caller's token
                // source.
                await DeleteAsync(cloudPath, null);
                // The move's result becomes the directory upload's result.
                step = await MoveAsync(tmpCloudPath, cloudPath, null);
            }
            else
            {
                await DeleteAsync(tmpCloudPath, null);
            }
            _progress.End();

            Log("Leave InnerUploadDirectoryAsync {0}", step == null ? "no file" : step.CustomErrorCode.ToString());
            // No file at all gives NotFound.
            return step == null ? new SyncFilesResult(CustomErrorCodeEnum.NotFound, 0, "No file in " + localPath, null) : Copy(step, new SyncFilesResult());
        }

        /// <summary>
        /// Replaces the file at the path (folders made as needed) through a resumable session, chunk
        /// by chunk; when the connection breaks the session is asked where to go on.
        /// </summary>
        private async Task<BaseResult> UploadAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            // Parents are created as needed, so uploading to "/A/B/f" with no "/A" first makes A
            // and then B.
            var folder = await EnsureFolderAsync(DriveHelper.Parent(cloudPath), tokenSource);
            if (folder.CustomErrorCode != CustomErrorCodeEnum.Success)
            {
                return folder;
            }
            // Drive keeps files of the same title side by side: the old one goes first
            var existing = await GetChildrenListAsync(folder.ID, DriveHelper.Name(cloudPath), tokenSource);
            // Listing the title in the target folder; a failed listing ends the upload before
            // anything is deleted.
            if (existing.CustomErrorCode != CustomErrorCodeEnum.Success)
            {
                return existing;
            }
            // Only files are removed; a folder with the same title stays, and the delete results
            // are ignored.
            foreach (var old in existing.children.Where(c => !c.IsDire))
            {
                await ExecuteAsync(new RestRequest("drive/v2/files/" + old.ID, Method.DELETE), tokenSource);
            }

            // The file stays open for the whole session; FileShare.Read lets others read it
            // meanwhile.
            using (var stream = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The session is opened with the file's full length, which every Content-Range
                // below repeats.
                var upload = await GetFileUploadIDAsync(folder.ID, DriveHelper.Name(cloudPath), stream.Length, tokenSource);
                if (upload.CustomErrorCode != CustomErrorCodeEnum.Success)
                {
                    return upload;
                }

                long offset = 0;
                // Counts failed tries since the last progress; it is passed to RetryAsync and
                // reset when the server reports a new position.
                int retry = 0;
                while (true)
                {
                    // Once offset reaches the end, or at once for an empty file, length is 0 and
                    // the PUT below only asks for the session's state.
                    long length = Math.Min(ChunkSize, stream.Length - offset);
                    stream.Seek(offset, SeekOrigin.Begin);
                    var request = new RestRequest(Method.PUT);
                    request.AddHeader("Content-Range", length == 0
                        ? string.Format("bytes */{0}", stream.Length)
                        : string.Format("bytes {0}-{1}/{2}", offset, offset + length - 1, stream.Length));
                    // Seek above puts the stream at offset, so the chunk is read afresh on every
                    // try, also after a resume.
                    request.AddParameter("application/octet-stream", DriveHelper.Read(stream, length, _progress, tokenSource), ParameterType.RequestBody);
                    // The request goes to the session's own address, without the developer key.
                    var response = await ExecuteTaskAsync(request, upload.uploadID, tokenSource);
                    // && binds tighter than ||: the loop ends on success, or on any answer other
                    // than 308 once RetryAsync declines another try.
                    if (RestSharpHelper.IsSuccess(response) || (int)response.StatusCode != ResumeIncomplete && !await DriveHelper.RetryAsync(response, retry++))
                    {
                        return RestSharpHelper.ToResult<SyncFilesResult>(response);
                    }
                    if ((int)response.StatusCode == ResumeIncomplete)
                    {
                        // The server says which bytes it holds: a Range of "bytes=0-8388607" moves
                        // offset to 8388608.
                        offset = NextByte(response);
                        retry = 0;
                        continue;
                    }
                    // After a failed try that RetryAsync allows, the session is asked where to go
                    // on instead of trusting offset.
                    var check = await CheckUploadIDInvalidAsync(upload.uploadID, stream.Length, tokenSource);
                    if (check.CustomErrorCode != CustomErrorCodeEnum.Success)
                    {
                        return check;
                    }
                    // A session that reports itself complete gives StartBytes equal to the length,
                    // so the next pass sends the empty status PUT and ends on its success.
                    offset = check.StartBytes;
                }
            }
        }

        /// <summary>
        /// Starts a resumable session for a new file in the folder; uploadID is the session's address.
        /// </summary>
        private async Task<GetFileUploadIDResult> GetFileUploadIDAsync(string folderId, string title, long length, CancellationTokenSource tokenSource)
        {
            var request = new RestRequest("upload/drive/v2/files", Method.POST);
            request.AddQueryParameter("uploadType", "resumable");
            // Tells the session the total size before any byte is sent.
            request.AddHeader("X-Upload-Content-Length", length.ToString());
            // The file's title and parent folder go as the JSON metadata of the session request.
            DriveHelper.AddJson(request, new { title = title, parents = new[] { new CreateChiledrenBase(folderId) } });
            var response = await ExecuteAsync(request, tokenSource);
            var location = response.Headers.FirstOrDefault(h => string.Equals(h.Name, "Location", StringComparison.OrdinalIgnoreCase));
            var code = RestSharpHelper.ToErrorCode(response);
            // A success without a Location header becomes UnknowError, so the caller never PUTs to
            // a null address.
            if (code == CustomErrorCodeEnum.Success && location == null)
            {
                code = CustomErrorCodeEnum.UnknowError;
            }
            return new GetFileUploadIDResult(code, (int)response.StatusCode, response.ErrorMessage, response.ErrorException, location == null ? null : location.Value.ToString());
        }

        /// <summary>
        /// Asks the session how far it got: StartBytes is the next byte to send (the length when the
        /// file is complete); a session that is gone gives NotFound.
        /// </summary>
        private async Task<CheckUploadIDInvalidResult> CheckUploadIDInvalidAsync(string uploadId, long length, CancellationTokenSource tokenSource)
        {
            var request = new RestRequest(Method.PUT);
            request.AddHeader("Content-Range", string.Format("bytes */{0}", length));
            var response = await ExecuteTaskAsync(request, uploadId, tokenSource);
            if ((int)response.StatusCode == ResumeIncomplete)
            {
                return new CheckUploadIDInvalidResult(CustomErrorCodeEnum.Success, ResumeIncomplete, string.Empty, null, NextByte(response));
            }
            // Any other answer keeps its own code; a finished upload succeeds with StartBytes
            // equal to the length, which sends the caller's loop to its empty status PUT.
            return new CheckUploadIDInvalidResult(RestSharpHelper.ToErrorCode(response), (int)response.StatusCode, response.ErrorMessage, response.ErrorException, length);
        }

        /// <summary>
        /// From the Range header of a 308 answer ("bytes=0-N"): N + 1, or 0 when nothing arrived.
        /// </summary>
        private static long NextByte(IRestResponse response)
        {
            var range = response.Headers.FirstOrDefault(h => string.Equals(h.Name, "Range", StringComparison.OrdinalIgnoreCase));
            // The digits after the first '-' are taken: "bytes=0-1023" gives 1024.
            var match = range == null ? null : Regex.Match(range.Value.ToString(), @"-(\d+)");
            return match != null && match.Success ? long.Parse(match.Groups[1].Value) + 1 : 0;
        }

        /// <summary>
        /// The id of the folder at the path, each missing folder on the way created.
        /// </summary>
        private async Task<CreateFolderResult> EnsureFolderAsync(string path, CancellationTokenSource tokenSource)
        {
            // An empty path yields "root" with no requests made.
            var id = "root";
            foreach (var title in DriveHelper.Segments(path))
            {
                var listing = await GetChildrenListAsync(id, title, tokenSource);
                if (listing.CustomErrorCode != CustomErrorCodeEnum.Success)
                {
                    return new CreateFolderResult(listing.CustomErrorCode, listing.HttpErrorCode, listing.ResultDescription, listing.Ex, null);
                }
                // Only a folder counts: a file with the same title is passed over and a folder is
                // created beside it.
                var folder = listing.children.FirstOrDefault(c => c.IsDire);
                if (folder != null)
                {
                    id = folder.ID;
                    continue;
                }
                // With "/A/B" where A exists and B does not, B is created under A's id and its id
                // is returned.
                var created = await CreateFolderAsync(id, title, tokenSource);
                if (created.CustomErrorCode != CustomErrorCodeEnum.Success)
                {
                    return created;
                }
                id = created.ID;
            }
            return new CreateFolderResult(CustomErrorCodeEnum.Success, (int)HttpStatusCode.OK, string.Empty, null, id);
        }

        private async Task<CreateFolderResult> CreateFolderAsync(string parentId, string title, CancellationTokenSource tokenSource)
        {
            var request = new RestRequest("drive/v2/files", Method.POST);
            DriveHelper.AddJson(request, new { title = title, mimeType = FolderMimeType, parents = new[] { new CreateChiledrenBase(parentId) } });
            var response = await ExecuteAsync(request, tokenSource);
            var created = DriveHelper.Deserialize<JObject>(response);
            // A failed creation carries a null id along with its error code.
            return new CreateFolderResult(RestSharpHelper.ToErrorCode(response), (int)response.StatusCode, response.ErrorMessage, response.ErrorException, created == null ? null : (string)created["id"]);
        }
        #endregion

        #region Download
        protected override async Task<SyncFilesResult> InnerDownloadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            Log("Enter InnerDownloadFileAsync");

            // Only the error fields of a failed lookup are returned.
            var found = await FindAsync(cloudPath, tokenSource);
            if (found.CustomErrorCode != CustomErrorCodeEnum.Success)
            {
                return Copy(found, new SyncFilesResult());
            }
            // localPath is a folder; the file takes the last cloud segment as its name, so
            // "/Saves/a.dat" into "C:\Out" writes "C:\Out\a.dat".
            localPath = Path.Combine(localPath, DriveHelper.Name(cloudPath));
            // true lets DownloadAsync begin and end _progress from the answer's ContentLength.
            var response = await DownloadAsync(found.children[0].DownloadUrl, localPath, true, tokenSource);

            Log("In InnerDownloadFileAsync {0} {1} {2}", response.ResponseStatus.ToString(), response.StatusCode.ToString(), response.ErrorMessage);
            return RestSharpHelper.ToResult<SyncFilesResult>(response);
        }

        protected override async Task<SyncFilesResult> InnerDownloadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource)
        {
            // The whole tree is listed first, so a listing failure stops the download before any
            // file is written.
            var listing = await InnerGetChildMetaFileInfosAsync(cloudPath, tokenSource);
            if (listing.CustomErrorCode != CustomErrorCodeEnum.Success)
            {
                return Copy(listing, new SyncFilesResult());
            }
            var response = await DownloadTreeAsync(listing.MetaFileInfos, localPath, tokenSource);
            // A null answer means every file succeeded or there were none, and the listing's
            // success is returned.
            return response == null ? Copy(listing, new SyncFilesResult()) : RestSharpHelper.ToResult<SyncFilesResult>(response);
        }

        /// <summary>
        /// Downloads the listed files and folders into the local folder; returns the first failed
        /// answer, or null.
        /// </summary>
        private async Task<IRestResponse> DownloadTreeAsync(IEnumerable<MetaFileInfo> items, string localPath, CancellationTokenSource tokenSource)
        {
            // Local folders are made even when empty, mirroring the cloud tree.
            Directory.CreateDirectory(localPath);
            foreach (var item in items)
            {
                var target = Path.Combine(localPath, item.FileName);
                var response = item.IsDir
                    ? await DownloadTreeAsync(item.Children, target, tokenSource)
                    : await DownloadAsync(item.DownloadURL, target, false, tokenSource);
                // A subfolder returns null when all went well, which the null check lets through.
                if (response != null && !RestSharpHelper.IsSuccess(response))
                {
                    return response;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the content at the download address to savePath; when the connection breaks the
        /// download goes on from the bytes already written. A failed download leaves no file.
        /// </summary>
        private async Task<IRestResponse> DownloadAsync(string downloadUrl, string savePath, bool useResponseSize, CancellationTokenSource tokenSource)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
            IRestResponse response;
            // FileMode.Create empties an existing file, so each download starts from nothing.
            using (var fs = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                // Set once a success answer starts writing; only then are retries allowed, so a
                // failure before any content arrives is returned at once.
                bool started = false;
                int retry = 0;
                do
                {
                    var request = new RestRequest(Method.GET);
                    if (fs.Position > 0)
                    {
                        // After a break the request goes on from the bytes written: 1000 bytes on
                        // disk asks for "bytes=1000-".
                        request.AddHeader("Range", string.Format("bytes={0}-", fs.Position));
                    }
                    request.AdvancedResponseWriter = (stream, httpResponse) =>
                    {
                        // An error body is not copied, so the file only ever holds content.
                        if (!RestSharpHelper.IsSuccess(httpResponse.StatusCode))
                        {
                            return; // an error answer is no part of the file
                        }
                        // Only the first successful answer begins progress; a resumed answer's
                        // ContentLength covers just the remainder.
                        if (!started && useResponseSize)
                        {
                            _progress.Begin(httpResponse.ContentLength);
                        }
                        started = true;
                        DriveHelper.Copy(stream, fs, _progress, tokenSource);
                    };
                    // The request goes to the download address itself, so no developer key is
                    // added.
                    response = await ExecuteTaskAsync(request, downloadUrl, tokenSource);
                }
                while (!RestSharpHelper.IsSuccess(response) && started && await DriveHelper.RetryAsync(response, retry++));

                if (useResponseSize)
                {
                    _progress.End();
                }
            }
            // The using block has closed the file by now, so it can be deleted after a failure.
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

            var step = await DeleteAsync(cloudPath, tokenSource);

            Log("Leave InnerDeleteFileAsync {0}", step.CustomErrorCode.ToString());
            return Copy(step, new DeleteFileResult());
        }

        private async Task<BaseResult> DeleteAsync(string cloudPath, CancellationTokenSource tokenSource)
        {
            var found = await FindAsync(cloudPath, tokenSource);
            if (found.CustomErrorCode != CustomErrorCodeEnum.Success)
            {
                return found;
            }
            // The item is deleted by the id found for the path; a failed lookup is returned
            // without any delete.
            var response = await ExecuteAsync(new RestRequest("drive/v2/files/" + found.children[0].ID, Method.DELETE), tokenSource);
            return RestSharpHelper.ToResult<DeleteFileResult>(response);
        }

        /// <summary>
        /// Moves (and renames) the item; the target's folder is made when missing.
        /// </summary>
        private async Task<BaseResult> MoveAsync(string fromPath, string toPath, CancellationTokenSource tokenSource)
        {
            var source = await FindAsync(fromPath, tokenSource);
            if (source.CustomErrorCode != CustomErrorCodeEnum.Success)
            {
                return source;
            }
            // The source's parent is looked up to know which parent to remove; the target's parent
            // is created when missing.
            var sourceFolder = await FindAsync(DriveHelper.Parent(fromPath), tokenSource);
            var targetFolder = await EnsureFolderAsync(DriveHelper.Parent(toPath), tokenSource);
            if (sourceFolder.CustomErrorCode != CustomErrorCodeEnum.Success || targetFolder.CustomErrorCode != CustomErrorCodeEnum.Success)
            {
                return sourceFolder.CustomErrorCode != CustomErrorCodeEnum.Success ? (BaseResult)sourceFolder : targetFolder;
            }

            var request = new RestRequest("drive/v2/files/" + source.children[0].ID, Method.PATCH);
            // Parents change only when the folders differ; the title is always set, so "/A_tmp" to
            // "/A" under the same folder is a plain rename.
            if (sourceFolder.children[0].ID != targetFolder.ID)
            {
                request.AddQueryParameter("addParents", targetFolder.ID);
                request.AddQueryParameter("removeParents", sourceFolder.children[0].ID);
            }
            DriveHelper.AddJson(request, new { title = DriveHelper.Name(toPath) });
            var response = await ExecuteAsync(request, tokenSource);
            return RestSharpHelper.ToResult<SyncFilesResult>(response);
        }
        #endregion

        /// <summary>
        /// A request to the Drive API, with the developer key.
        /// </summary>
        private Task<IRestResponse> ExecuteAsync(RestRequest request, CancellationTokenSource tokenSource)
        {
            // The key is added to the request object passed in, so a request must not go through
            // here twice.
            if (!string.IsNullOrEmpty(_developerKey))
            {
                request.AddQueryParameter("key", _developerKey);
            }
            return ExecuteTaskAsync(request, ApiBaseUrl, tokenSource);
        }

        /// <summary>
        /// Only the four error fields are copied; the other fields of the new result keep their
        /// defaults until the caller fills them.
        /// </summary>
        private static TResult Copy<TResult>(BaseResult from, TResult to) where TResult : BaseResult
        {
            to.CustomErrorCode = from.CustomErrorCode;
            to.HttpErrorCode = from.HttpErrorCode;
            to.ResultDescription = from.ResultDescription;
            to.Ex = from.Ex;
            return to;
        }
    }
}
