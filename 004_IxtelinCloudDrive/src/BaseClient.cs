/*
 * Abstract base for cloud-drive clients that wraps each provider-specific Inner* operation in one
 * public pattern: check that a token is held, take a single non-blocking busy gate, call the Inner
 * method, log the outcome and turn exceptions into result objects with an error code. The gate is
 * one ManualResetEventSlim shared by all gated operations, so at most one runs at a time and any
 * other caller gets a Busy result at once instead of waiting. Most async operations keep their
 * CancellationTokenSource in a per-operation property that the matching Cancel*Async method
 * signals and then polls until the operation clears it. Subclasses send HTTP requests through
 * Execute and ExecuteTaskAsync, which build a fresh RestClient carrying the current bearer token
 * for every request.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Authenticators;
using Ixtelin.CloudDrive.InterfaceDefine;
using System.Net;
using System.Threading;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.Logging;
using System.Windows;

using CefSharp;
using CefSharp.Wpf;

namespace Ixtelin.CloudDrive
{
    /// <summary>
    /// Subclasses supply the Inner* members and CookieKey; callers use the public wrappers, which
    /// report failures through CustomErrorCode values NoLogin, Busy or Exception instead of
    /// throwing. Login and LoginAsync are the exception: they let an exception from the inner login
    /// pass through to the caller, after releasing the gate.
    /// </summary>
    public abstract class BaseClient : IBaseClient
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        protected BaseClient()
        {
        }
        #endregion

        #region Member variable
        /// <summary>
        /// Guards the check-and-reset in EnterTask so two threads cannot both see the gate open and
        /// both claim it.
        /// </summary>
        private object _asyncLock = new object();
        //Cancellation Token Source
        private CancellationTokenSource TaskCancelUploadFileTokenSource { get; set; }
        /// <summary>
        /// This and the neighbouring token source properties are non-null only while their async
        /// operation awaits its Inner call; the operation sets its property back to null when done,
        /// and the matching Cancel method reads null as nothing to cancel.
        /// </summary>
        private CancellationTokenSource TaskCancelUploadDirectoryTokenSource { get; set; }
        private CancellationTokenSource TaskCancelDownloadFileTokenSource { get; set; }
        private CancellationTokenSource TaskCancelGetMetaFileInfoTokenSource { get; set; }
        private CancellationTokenSource TaskCancelGetChildMetaFilesInfoTokenSource { get; set; }
        private CancellationTokenSource TaskCancelGetAccountInfoTokenSource { get; set; }
        private CancellationTokenSource TaskCancelDeleteFileTokenSource { get; set; }
        /// <summary>
        /// Set means idle. Starting in the set state lets the first operation in; EnterTask resets
        /// it to claim the gate and LeaveTask sets it again. Nothing in this class waits on it; it
        /// is only read as a flag through IsSet.
        /// </summary>
        private ManualResetEventSlim _asyncEvent = new ManualResetEventSlim(true);
        //UI Size
        public Size ContentWinSize { get; set; }
        public const int SpeedDelayTime = 25;

        #endregion

        #region Cookie
        private object Session { get; set; }

        private void OnClearSession()
        {

        }
        #endregion

        #region Account
        protected string Account { get; set; }
        /// <summary>
        /// IsLogin treats a null or empty Token as logged out, and Authenticate sends this value as
        /// the bearer credential on every request built by Execute or ExecuteTaskAsync.
        /// </summary>
        protected string Token { get; set; }
        protected string RefreshToken { get; set; }

        #endregion

        #region Inner Interface

        /// <summary>
        /// Provider-specific work. The public wrappers call these only after IsLogin succeeds (the
        /// login pair excepted) and, except for InnerDeleteFileAsync, only while holding the busy
        /// gate; exceptions from the non-login ones are caught by the wrappers and returned as
        /// CustomErrorCodeEnum.Exception results.
        /// </summary>
        protected abstract LoginResult InnerLogin();
        protected abstract Task<LoginResult> InnerLoginAsync();
        protected abstract AccountInfoResult InnerGetAccountInfo();
        /// <summary>
        /// The async variants receive the token source that the wrapper stored, so a Cancel*Async
        /// call reaches them; passing it on to ExecuteTaskAsync is what turns a cancel into an
        /// Aborted response rather than a finished request.
        /// </summary>
        protected abstract Task<AccountInfoResult> InnerGetAccountInfoAsync(CancellationTokenSource tokenSource);

        protected abstract MetaFileInfoResult InnerGetMetaFileInfo(string filePath);
        protected abstract Task<MetaFileInfoResult> InnerGetMetaFileInfoAsync(string filePath, CancellationTokenSource tokenSource);

        protected abstract Task<MetaFileInfosResult> InnerGetChildMetaFileInfosAsync(string parentPath, CancellationTokenSource tokenSource);

        protected abstract SyncFilesResult InnerUploadFile(string cloudPath, string localPath);
        protected abstract Task<SyncFilesResult> InnerUploadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource);

        protected abstract SyncFilesResult InnerUploadDirectory(string cloudPath, string localPath);
        protected abstract Task<SyncFilesResult> InnerUploadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource);

        protected abstract SyncFilesResult InnerDownloadFile(string cloudPath, string localPath);
        protected abstract Task<SyncFilesResult> InnerDownloadFileAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource);

        protected abstract SyncFilesResult InnerDownloadDirectory(string cloudPath, string localPath);
        /// <summary>
        /// DownloadDirectoryAsync calls this with a null token source, so requests it makes through
        /// ExecuteTaskAsync with that value take the path that cannot be cancelled.
        /// </summary>
        protected abstract Task<SyncFilesResult> InnerDownloadDirectoryAsync(string cloudPath, string localPath, CancellationTokenSource tokenSource);

        protected abstract DeleteFileResult InnerDeleteFile(string cloudPath);
        protected abstract Task<DeleteFileResult> InnerDeleteFileAsync(string cloudPath, CancellationTokenSource tokenSource);

        #endregion

        #region Private Method

        /// <summary>
        /// Non-blocking claim of the shared gate: returns true and closes the gate if it was open,
        /// false if another operation holds it. Each true result must be paired with exactly one
        /// LeaveTask, which the wrappers do in a finally block; a missed LeaveTask would leave
        /// every later gated call returning Busy.
        /// </summary>
        private bool EnterTask()
        {
            lock (_asyncLock)
            {
                if(_asyncEvent.IsSet == true)
                {
                    _asyncEvent.Reset();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reopens the gate without taking the lock; ManualResetEventSlim.Set is thread-safe, and
        /// only the holder that got true from EnterTask calls it.
        /// </summary>
        private void LeaveTask()
        {
            _asyncEvent.Set();
        }

        private void IsTaskRunning()
        {
        }
        #endregion 

        #region Event
        /// <summary>
        /// HttpSendProgress 
        /// </summary>
        public event EventHandler<HttpSendProgressEventArgs> HttpSendProgress;

        /// <summary>
        /// Token changed event
        /// </summary>
        public event EventHandler<LoginResult> OnTokenChanged;
        #endregion

        #region Event Method
        /// <summary>
        /// Raise token refresh event.
        /// </summary>
        /// <param name="token">Token</param>
        /// <param name="refreshToken">Refresh token</param>
        protected void RaiseTokenRefeshEvent(string token, string refreshToken)
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            var eventHandler = OnTokenChanged;

            if (eventHandler != null)
            {
                // Only notifies listeners; it does not store the values in Token or RefreshToken,
                // which SetToken does.
                eventHandler(this, new LoginResult(){ Token = token, RefreshToken = refreshToken});
            }
        }
        #endregion

        #region Protected Method
        /// <summary>
        /// Record log.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        protected void Log(string message, params object[] args)
        {
            // message is a composite format string, so literal braces in it must be doubled or
            // String.Format throws FormatException; the wrappers pass exception text as an
            // argument, so braces inside that text are harmless.
            var messageContext = String.Format(message, args);
            // Every entry goes out at info level through the shared Log4netLogger singleton,
            // including Busy, NoLogin and Exception outcomes.
            Singleton<Log4netLogger>.Instance.LogInfo(messageContext);
        }

        /// <summary>
        /// Call when got http progress event.
        /// </summary>
        /// <param name="args"></param>
        protected void OnHttpSendProgress(HttpSendProgressEventArgs args)
        {
            // Same local-copy pattern as RaiseTokenRefeshEvent. Handlers run synchronously on the
            // calling thread, so a slow handler delays whatever subclass code reports the
            // progress.
            var eventFunc = HttpSendProgress;
            if (eventFunc != null)
            {
                eventFunc(this, args);
            }
        }

        /// <summary>
        /// Set token to rest client.
        /// </summary>
        /// <param name="client"></param>
        protected virtual void Authenticate(RestClient client)
        {
            // Adds an Authorization header of the form "Bearer <Token>" to requests sent by this
            // client. Token is read at this moment, so a later SetToken affects only clients built
            // afterwards. Being virtual, a subclass can replace the scheme for every request
            // helper at once.
            client.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(Token, "Bearer");
        }


        /// <summary>
        /// Run restful request and get result.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="baseUrl"></param>
        /// <returns></returns>
        protected IRestResponse Execute(IRestRequest request, string baseUrl)
        {
            // A new RestClient per call keeps no state between requests and always carries the
            // Token current at the time of the call.
            var client = new RestClient();
            Authenticate(client);
            // Request resources are resolved against this base; new Uri throws
            // ArgumentNullException for null and UriFormatException for a malformed or relative
            // baseUrl, before any request is sent.
            client.BaseUrl = new Uri(baseUrl);

            // RestSharp's Execute does not throw for HTTP or transport failures; the outcome is in
            // the response's StatusCode, ResponseStatus and ErrorException, which callers must
            // inspect.
            return client.Execute(request);
        }

        /// <summary>
        /// Async counterpart used by subclass async code. With a token source, a cancellation ends
        /// in a synthetic response with ResponseStatus.Aborted instead of an exception, so callers
        /// check ResponseStatus just as they do for network failures. With a null source the
        /// request runs to completion regardless of any Cancel*Async call.
        /// </summary>
        protected async Task<IRestResponse> ExecuteTaskAsync(
            IRestRequest request,
            string baseUrl,
            CancellationTokenSource tokenSource
            )
        {
            var client = new RestClient();
            Authenticate(client);
            client.BaseUrl = new Uri(baseUrl);
            if (tokenSource != null)
            {
                try
                {
                    var response = await client.ExecuteTaskAsync(request, tokenSource.Token);
                    return response;
                }
                catch (OperationCanceledException)
                {
                    // This response carries only the request and the Aborted status; StatusCode
                    // keeps its default value of 0 and there is no content.
                    return new RestResponse { Request = request, ResponseStatus = ResponseStatus.Aborted };
                }
            }
            else
            {
                var response = await client.ExecuteTaskAsync(request);
                return response;
            }
        }

        /// <summary>
        /// Run restful request to analysis result.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="baseUrl"></param>
        /// <returns></returns>
        protected IRestResponse<T> Execute<T>(IRestRequest request, string baseUrl) where T : new()
        {
            var client = new RestClient();
            Authenticate(client);
            client.BaseUrl = new Uri(baseUrl);

            return client.Execute<T>(request);
        }

        /// <summary>
        /// Same flow as the untyped ExecuteTaskAsync, but RestSharp also deserializes the body into
        /// T, which needs a parameterless constructor. An aborted request yields a
        /// RestResponse&lt;T&gt; whose Data is left at its default, null for reference types.
        /// </summary>
        protected async Task<IRestResponse<T>> ExecuteTaskAsync<T>(
            IRestRequest request,
            string baseUrl,
            CancellationTokenSource tokenSource
            ) where T : new()
        {
            var client = new RestClient();
            Authenticate(client);
            client.BaseUrl = new Uri(baseUrl);



            if (tokenSource != null)
            {
                try
                {
                    var response = await client.ExecuteTaskAsync<T>(request, tokenSource.Token);
                    return response;
                }
                catch (OperationCanceledException)
                {
                    return new RestResponse<T> { Request = request, ResponseStatus = ResponseStatus.Aborted };
                }
            }
            else
            {
                var response = await client.ExecuteTaskAsync<T>(request);
                return response;
            }
        }

        #region Session & Cookie
        /// <summary>
        /// Part of the cookie domain of the drive's login pages: DeleteCookie removes those cookies.
        /// </summary>
        protected abstract string CookieKey { get; }

        /// <summary>
        /// Walks every cookie in CEF's global cookie store with a visitor built from CookieKey;
        /// which cookies are affected is decided per cookie inside CefCookieVisitorImp. The null
        /// check skips the walk when CEF hands back no manager.
        /// </summary>
        protected void DeleteCookie()
        {
            ICookieManager manager = Cef.GetGlobalCookieManager();
            if (manager != null)
            {
                manager.VisitAllCookies(new CefCookieVisitorImp(CookieKey));
            }
            
        }
        #endregion
        #endregion

        #region Public Method
        /// <summary>
        /// Purely local: true whenever Token is non-empty, without asking the server whether the
        /// token is still valid. Every public operation except Login and LoginAsync returns NoLogin
        /// when this is false.
        /// </summary>
        public bool IsLogin()
        {
            if (String.IsNullOrEmpty(Token) == true)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Forgets the credentials in memory only: it does not remove CEF cookies (DeleteCookie
        /// does that), raises no OnTokenChanged event, and neither releases the busy gate nor
        /// cancels running operations.
        /// </summary>
        public virtual void ClearSession()
        {
            Account = null;
            Token = null;
            RefreshToken = null;
        }

        /// <summary>
        /// Restores a saved token pair without raising OnTokenChanged. An empty token leaves the
        /// client logged out as far as IsLogin is concerned.
        /// </summary>
        public void SetToken(string token, string refreshToken)
        {
            Token = token;
            RefreshToken = refreshToken;
        }

        /// <summary>
        /// Not guarded by IsLogin, so it can run while a token is already held. There is no catch
        /// block: an exception from InnerLogin reaches the caller, but the finally still releases
        /// the gate.
        /// </summary>
        public LoginResult Login()
        {
            Log("enter Login");
            if (EnterTask() == true)
            {
                try
                {
                    var result = InnerLogin();
                    // HttpErrorCode is cast to HttpStatusCode only for readable logs: 404 prints
                    // as NotFound, while a value with no enum member, such as 0, prints as the
                    // plain number.
                    Log("leave Login success {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave Login Busy");
                // Another operation holds the gate, so no request is sent and the call returns
                // immediately.
                return new LoginResult(CustomErrorCodeEnum.Busy, 0, "", null, null, null);
            }
        }

        public async Task<LoginResult> LoginAsync()
        {
            Log("enter LoginAsync");
            if (EnterTask() == true)
            {
                try
                {
                    // The gate stays closed across the await, so every other gated call made while
                    // the login is pending is answered Busy.
                    var result = await InnerLoginAsync();
                    Log("leave LoginAsync success {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave LoginAsync Busy");
                return new LoginResult(CustomErrorCodeEnum.Busy, 0, "", null, null, null);
            }
        }

        public AccountInfoResult GetAccountInfo()
        {
            Log("enter GetAccountInfo");
            // Checked before the gate, so a caller without a token gets NoLogin even while another
            // operation is busy, and a NoLogin result never touches the gate.
            if (IsLogin() == false)
            {
                Log("leave GetAccountInfo NoLogin");
                return new AccountInfoResult(CustomErrorCodeEnum.NoLogin, 0, null, null, 0, 0, 0);
            }

            if (EnterTask() == true)
            {
                try
                {
                    var result = InnerGetAccountInfo();
                    Log("leave GetAccountInfo success {0} {1}", result.CustomErrorCode.ToString(), 
                        ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave GetAccountInfo Exception {0}", ex.Message);
                    // The exception object travels in the result so the caller can inspect it;
                    // this method does not rethrow failures from InnerGetAccountInfo.
                    return new AccountInfoResult(CustomErrorCodeEnum.Exception, 0, null, ex, 0, 0, 0);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave GetAccountInfo Busy");
                return new AccountInfoResult(CustomErrorCodeEnum.Busy, 0, "", null, 0, 0, 0);
            }
        }

        public async Task<AccountInfoResult> GetAccountInfoAsync()
        {
            Log("enter GetAccountInfoAsync");
            if (IsLogin() == false)
            {
                Log("leave GetAccountInfoAsync NoLogin");
                return new AccountInfoResult(CustomErrorCodeEnum.NoLogin, 0, null, null, 0, 0, 0);
            }

            if (EnterTask() == true)
            {
                try
                {
                    // Cancels a source left in the property, if any, before replacing it. Only
                    // this method sets the property and it does so while holding the gate, so it
                    // is normally null at this point.
                    if(TaskCancelGetAccountInfoTokenSource != null)
                    {
                        TaskCancelGetAccountInfoTokenSource.Cancel();
                    }
                    TaskCancelGetAccountInfoTokenSource = new CancellationTokenSource();
                    var result = await InnerGetAccountInfoAsync(TaskCancelGetAccountInfoTokenSource);
                    // Clearing the property is the signal CancelGetAccountInfoAsync polls for; the
                    // finally clears it again so the exception path gives the same signal.
                    TaskCancelGetAccountInfoTokenSource = null;
                    Log("leave GetAccountInfoAsync {0} {1}", result.CustomErrorCode.ToString(),
                        ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave GetAccountInfoAsync Exception {0}", ex.Message);
                    return new AccountInfoResult(CustomErrorCodeEnum.Exception, 0, null, ex, 0, 0, 0);
                }
                finally
                {
                    TaskCancelGetAccountInfoTokenSource = null;
                    LeaveTask();
                }
            }
            else
            {
                Log("leave GetAccountInfoAsync Busy");
                return new AccountInfoResult(CustomErrorCodeEnum.Busy, 0, "", null, 0, 0, 0);
            }
        }

        /// <summary>
        /// Signals the running GetAccountInfoAsync, if any, then waits for it to finish. Trace:
        /// pass 0 calls Cancel and sets delayCount to 1; passes 1 to 4 each sleep one second while
        /// the property is still non-null; at 5 the loop ends. So it returns within about a second
        /// of the operation clearing the property, or after about four seconds, without reporting
        /// which happened. When nothing is running the loop body never executes.
        /// </summary>
        public async Task CancelGetAccountInfoAsync()
        {
            Log("enter CancelGetAccountInfoAsync");          
            var delayCount = 0;
            // The polling blocks a thread-pool thread rather than the caller's thread, which in
            // this WPF program may be the UI thread.
            await Task.Run(() =>
            {
                while (delayCount < 5
                    && TaskCancelGetAccountInfoTokenSource != null)
                {
                    if (delayCount == 0)
                    {
                        // Reading the property into a local means the operation clearing it
                        // between the loop check and Cancel cannot cause a NullReferenceException.
                        var tokenSource = TaskCancelGetAccountInfoTokenSource;
                        if (tokenSource != null)
                        {
                            tokenSource.Cancel();
                        }
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                    delayCount++;
                }
            });
            Log("leave CancelGetAccountInfoAsync");          
        }

        /// <summary>
        /// Synchronous lookups create no token source, so CancelGetMetaFileInfoAsync cannot reach a
        /// lookup started here.
        /// </summary>
        public MetaFileInfoResult GetMetaFileInfo(string filePath)
        {
            Log("enter GetMetaFileInfo");
            if (IsLogin() == false)
            {
                Log("leave GetMetaFileInfo NoLogin");
                return new MetaFileInfoResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    var result = InnerGetMetaFileInfo(filePath);
                    Log("leave GetMetaFileInfo {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave GetMetaFileInfo Exception {0}", ex.Message);
                    return new MetaFileInfoResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave GetMetaFileInfo Busy");
                return new MetaFileInfoResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        public async Task<MetaFileInfoResult> GetMetaFileInfoAsync(string filePath)
        {
            Log("enter GetMetaFileInfoAsync");
            if (IsLogin() == false)
            {
                Log("leave GetMetaFileInfoAsync NoLogin");
                return new MetaFileInfoResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    if (TaskCancelGetMetaFileInfoTokenSource != null)
                    {
                        TaskCancelGetMetaFileInfoTokenSource.Cancel();
                    }
                     TaskCancelGetMetaFileInfoTokenSource = new CancellationTokenSource();
                    // The same source instance stored in the property is handed to the Inner
                    // method, which is how a later CancelGetMetaFileInfoAsync reaches this
                    // request.
                    var result = await InnerGetMetaFileInfoAsync(filePath, TaskCancelGetMetaFileInfoTokenSource);
                    TaskCancelGetMetaFileInfoTokenSource = null;
                    Log("leave GetMetaFileInfoAsync {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave GetMetaFileInfoAsync Exception {0}", ex.Message);
                    return new MetaFileInfoResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    TaskCancelGetMetaFileInfoTokenSource = null;
                    LeaveTask();
                }
            }
            else
            {
                Log("leave GetMetaFileInfoAsync Busy");
                return new MetaFileInfoResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }          
        }

        /// <summary>
        /// Same cancel-then-poll loop as CancelGetAccountInfoAsync, bounded at about four seconds,
        /// applied to the metadata lookup's token source.
        /// </summary>
        public async Task CancelGetMetaFileInfoAsync()
        {
            Log("enter CancelGetMetaFileInfoAsync");
            var delayCount = 0;
            await Task.Run(() =>
            {
                while (delayCount < 5
                    && TaskCancelGetMetaFileInfoTokenSource !=null)
                {
                    if (delayCount == 0)
                    {
                        var tokenSource = TaskCancelGetMetaFileInfoTokenSource;
                        if (tokenSource != null)
                        {
                            tokenSource.Cancel();
                        }
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                    delayCount++;
                }
            });
            Log("leave CancelGetMetaFileInfoAsync");
        }

        /// <summary>
        /// Only an async form exists for child listings. The NoLogin, Busy and Exception results
        /// carry an empty MetaFileInfo array rather than null, so callers can enumerate them
        /// without a null check.
        /// </summary>
        public async Task<MetaFileInfosResult> GetChildMetaFilesInfoAsync(string parentPath)
        {
            Log("enter GetChildMetaFilesInfoAsync");
            if (IsLogin() == false)
            {
                Log("leave GetChildMetaFilesInfoAsync NoLogin");
                    return new MetaFileInfosResult(
                        new MetaFileInfo[]{ }, CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    if (TaskCancelGetChildMetaFilesInfoTokenSource != null)
                    {
                        TaskCancelGetChildMetaFilesInfoTokenSource.Cancel();
                    }
                     TaskCancelGetChildMetaFilesInfoTokenSource = new CancellationTokenSource();
                    // The gate is held until this listing completes, so an upload or download
                    // requested meanwhile is answered Busy rather than queued.
                    var result = await InnerGetChildMetaFileInfosAsync(parentPath, TaskCancelGetChildMetaFilesInfoTokenSource);
                    TaskCancelGetChildMetaFilesInfoTokenSource = null;
                    Log("leave GetChildMetaFilesInfoAsync {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave GetChildMetaFilesInfoAsync Exception {0}", ex.Message);
                    return new MetaFileInfosResult(
                        new MetaFileInfo[] { }, CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    TaskCancelGetChildMetaFilesInfoTokenSource = null;
                    LeaveTask();
                }
            }
            else
            {
                Log("leave GetChildMetaFilesInfoAsync Busy");
                return new MetaFileInfosResult(
                    new MetaFileInfo[] { }, CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        /// <summary>
        /// Same cancel-then-poll loop as the other Cancel methods, for the child listing's token
        /// source.
        /// </summary>
        public async Task CancelGetChildMetaFilesInfoAsync()
        {
            Log("enter CancelGetChildMetaFilesInfoAsync");
            var delayCount = 0;
            await Task.Run(() =>
            {
                while (delayCount < 5
                    && TaskCancelGetChildMetaFilesInfoTokenSource != null)
                {
                    if (delayCount == 0)
                    {
                        var tokenSource = TaskCancelGetChildMetaFilesInfoTokenSource;
                        if (tokenSource != null)
                        {
                            tokenSource.Cancel();
                        }
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                    delayCount++;
                }
            });
            Log("leave CancelGetChildMetaFilesInfoAsync");
        }

        public SyncFilesResult UploadFile(string cloudPath, string localPath)
        {       
            Log("enter UploadFile");
            if (IsLogin() == false)
            {
                Log("leave UploadFile NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    // No token source is created on the synchronous path, so CancelUploadFileAsync
                    // has no effect on an upload started by this method.
                    var result = InnerUploadFile(cloudPath, localPath);
                    Log("leave UploadFile {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave UploadFile Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave UploadFile Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        /// <summary>
        /// Holds the gate for the whole upload; any other gated call made meanwhile, including
        /// another upload, gets Busy.
        /// </summary>
        public async Task<SyncFilesResult> UploadFileAsync(string cloudPath, string localPath)
        {       
            Log("enter UploadFileAsync");
            if (IsLogin() == false)
            {
                Log("leave UploadFileAsync NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    if (TaskCancelUploadFileTokenSource != null)
                    {
                        TaskCancelUploadFileTokenSource.Cancel();
                    }
                     TaskCancelUploadFileTokenSource = new CancellationTokenSource();
                    // Local and cloud paths pass through unchanged; any checking of them is left
                    // to the subclass.
                    var result = await InnerUploadFileAsync(cloudPath, localPath, TaskCancelUploadFileTokenSource);
                    TaskCancelUploadFileTokenSource = null;
                    Log("leave UploadFileAsync {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave UploadFileAsync Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    TaskCancelUploadFileTokenSource = null;
                    LeaveTask();
                }
            }
            else
            {
                Log("leave UploadFileAsync Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }            
        }

        /// <summary>
        /// Same cancel-then-poll loop as CancelGetAccountInfoAsync. A caller wanting to start a new
        /// upload can await this and then call UploadFileAsync, though after the four-second bound
        /// the gate may still be held and the new call may return Busy.
        /// </summary>
        public async Task CancelUploadFileAsync()
        {
            Log("enter CancelUploadFileAsync");
            var delayCount = 0;
            await Task.Run(() =>
            {
                while (delayCount < 5
                    && TaskCancelUploadFileTokenSource != null)
                {
                    if (delayCount == 0)
                    {
                        var tokenSource = TaskCancelUploadFileTokenSource;
                        if (tokenSource != null)
                        {
                            tokenSource.Cancel();
                        }
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                    delayCount++;
                }
            });
            Log("leave CancelUploadFileAsync");          
        }

        public SyncFilesResult UploadDirectory(string cloudDirectoryPath, string localDirectoryPath)
        {
            Log("enter UploadDirectory");
            if (IsLogin() == false)
            {
                Log("leave UploadDirectory NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    // Directory paths pass through unchanged; how the directory is walked is
                    // decided by InnerUploadDirectory.
                    var result = InnerUploadDirectory(cloudDirectoryPath, localDirectoryPath);
                    Log("leave UploadDirectory {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave UploadDirectory Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave UploadDirectory Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        public async Task<SyncFilesResult> UploadDirectoryAsync(string cloudDirectoryPath, string localDirectoryPath)
        {
            Log("enter UploadDirectoryAsync");
            if (IsLogin() == false)
            {
                Log("leave UploadDirectoryAsync NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    if (TaskCancelUploadDirectoryTokenSource != null)
                    {
                        TaskCancelUploadDirectoryTokenSource.Cancel();
                    }
                     TaskCancelUploadDirectoryTokenSource = new CancellationTokenSource();
                    // The Inner method gets this source for the whole directory, so one cancel
                    // signal reaches every request it passes the source on to.
                    var result = await InnerUploadDirectoryAsync(cloudDirectoryPath, localDirectoryPath, TaskCancelUploadDirectoryTokenSource);
                    TaskCancelUploadDirectoryTokenSource = null;
                    Log("leave UploadDirectoryAsync {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave UploadDirectoryAsync Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    TaskCancelUploadDirectoryTokenSource = null;
                    LeaveTask();
                }
            }
            else
            {
                Log("leave UploadDirectoryAsync Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        /// <summary>
        /// Same cancel-then-poll loop as the other Cancel methods, for the directory upload's token
        /// source.
        /// </summary>
        public async Task CancelUploadDirectoryAsync()
        {           
            Log("enter CancelUploadDirectoryAsync");
            var delayCount = 0;
            await Task.Run(() =>
            {
                while (delayCount < 5
                    && TaskCancelUploadDirectoryTokenSource != null)
                {
                    if (delayCount == 0)
                    {
                        var tokenSource = TaskCancelUploadDirectoryTokenSource;
                        if (tokenSource != null)
                        {
                            tokenSource.Cancel();
                        }
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                    delayCount++;
                }
            });
            Log("leave CancelUploadDirectoryAsync");          
        }

        public SyncFilesResult DownloadFile(string cloudPath, string localPath)
        {
            Log("enter DownloadFile");
            if (IsLogin() == false)
            {
                Log("leave DownloadFile NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    // As with UploadFile, no token source is created here, so this download cannot
                    // be reached by CancelDownloadFileAsync.
                    var result = InnerDownloadFile(cloudPath, localPath);
                    Log("leave DownloadFile {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave DownloadFile Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave DownloadFile Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        public async Task<SyncFilesResult> DownloadFileAsync(string cloudPath, string localPath)
        {            
            Log("enter DownloadFileAsync");
            if (IsLogin() == false)
            {
                Log("leave DownloadFileAsync NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    if (TaskCancelDownloadFileTokenSource != null)
                    {
                        TaskCancelDownloadFileTokenSource.Cancel();
                    }
                     TaskCancelDownloadFileTokenSource = new CancellationTokenSource();
                    // While this await is pending, the property holds the source that
                    // CancelDownloadFileAsync signals.
                    var result = await InnerDownloadFileAsync(cloudPath, localPath, TaskCancelDownloadFileTokenSource);
                    TaskCancelDownloadFileTokenSource = null;
                    Log("leave DownloadFileAsync {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave DownloadFileAsync Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    TaskCancelDownloadFileTokenSource = null;
                    LeaveTask();
                }
            }
            else
            {
                Log("leave DownloadFileAsync Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        /// <summary>
        /// Same cancel-then-poll loop as the other Cancel methods, for the file download's token
        /// source.
        /// </summary>
        public async Task CancelDownloadFileAsync()
        {
            Log("enter CancelDownloadFileAsync");          
            var delayCount = 0;
            await Task.Run(() =>
            {
                while (delayCount < 5
                    && TaskCancelDownloadFileTokenSource != null)
                {
                    if (delayCount == 0)
                    {
                        var tokenSource = TaskCancelDownloadFileTokenSource;
                        if (tokenSource != null)
                        {
                            tokenSource.Cancel();
                        }
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                    delayCount++;
                }
            });
            Log("leave CancelDownloadFileAsync");         
        }



        public SyncFilesResult DownloadDirectory(string cloudDirectoryPath, string localDirectoryPath)
        {
            Log("enter DownloadDirectory");
            if (IsLogin() == false)
            {
                Log("leave DownloadDirectory NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    // Directory paths pass through unchanged to InnerDownloadDirectory.
                    var result = InnerDownloadDirectory(cloudDirectoryPath, localDirectoryPath);
                    Log("leave DownloadDirectory {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave DownloadDirectory Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave DownloadDirectory Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        public async Task<SyncFilesResult> DownloadDirectoryAsync(string cloudDirectoryPath, string localDirectoryPath)
        {
            Log("enter DownloadDirectoryAsync");
            if (IsLogin() == false)
            {
                Log("leave DownloadDirectoryAsync NoLogin");
                return new SyncFilesResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }
            if (EnterTask() == true)
            {
                try
                {
                    // This async operation passes null as the token source and stores none, so the
                    // Inner method has no cancellation signal to observe.
                    var result = await InnerDownloadDirectoryAsync(cloudDirectoryPath, localDirectoryPath, null);
                    Log("leave DownloadDirectoryAsync {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave DownloadDirectoryAsync Exception {0}", ex.Message);
                    return new SyncFilesResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave DownloadDirectoryAsync Busy");
                return new SyncFilesResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        /// <summary>
        /// Completes at once without touching any running download, since DownloadDirectoryAsync
        /// keeps no token source to signal.
        /// </summary>
        public async Task CancelDownloadDirectoryAsync()
        {
            await Task.Run(() =>
            {
            });
        }

        public DeleteFileResult DeleteFile(string cloudPath)
        {
            Log("enter DeleteFile");
            if (IsLogin() == false)
            {
                Log("leave DeleteFileAsync NoLogin");
                return new DeleteFileResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            if (EnterTask() == true)
            {
                try
                {
                    // Like the other synchronous wrappers, this runs under the gate and creates no
                    // token source.
                    var result = InnerDeleteFile(cloudPath);
                    Log("leave DeleteFile {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                    return result;
                }
                catch (Exception ex)
                {
                    Log("leave DeleteFile Exception {0}", ex.Message);
                    return new DeleteFileResult(CustomErrorCodeEnum.Exception, 0, null, ex);
                }
                finally
                {
                    LeaveTask();
                }
            }
            else
            {
                Log("leave DeleteFile Busy");
                return new DeleteFileResult(CustomErrorCodeEnum.Busy, 0, null, null);
            }
        }

        /// <summary>
        /// Checks IsLogin but never calls EnterTask, so it neither waits for nor blocks other
        /// operations; it can run while an upload or listing holds the gate, and it never returns
        /// Busy.
        /// </summary>
        public async Task<DeleteFileResult> DeleteFileAsync(string cloudPath)
        {
            Log("enter DeleteFileAsync");
            if (IsLogin() == false)
            {
                Log("leave DeleteFileAsync NoLogin");
                return new DeleteFileResult(CustomErrorCodeEnum.NoLogin, 0, null, null);
            }

            try
            {
                // With no gate here, a second call can overlap a pending one; this line cancels
                // the pending call's source before a new one replaces it.
                if(TaskCancelDeleteFileTokenSource != null)
                {
                    TaskCancelDeleteFileTokenSource.Cancel();
                }
                TaskCancelDeleteFileTokenSource = new CancellationTokenSource();
                var result = await InnerDeleteFileAsync(cloudPath, TaskCancelDeleteFileTokenSource);
                TaskCancelDeleteFileTokenSource = null;
                Log("leave DeleteFileAsync {0} {1}", result.CustomErrorCode.ToString(), ((HttpStatusCode)result.HttpErrorCode).ToString());
                return result;
            }
            catch (Exception ex)
            {
                // There is no finally block: the success path clears the property after the await,
                // and this catch clears it on failure.
                TaskCancelDeleteFileTokenSource = null;
                Log("leave DeleteFileAsync Exception {0}", ex.Message);
                return new DeleteFileResult(CustomErrorCodeEnum.Exception, 0, null, ex);
            }
        }          

        /// <summary>
        /// Same cancel-then-poll loop as the other Cancel methods, bounded at about four seconds,
        /// for the delete's token source.
        /// </summary>
        public async Task CancelDeleteFileAsync()
        {
            Log("enter CancelDeleteFileAsync");
            var delayCount = 0;
            await Task.Run(() =>
            {
                while (delayCount < 5
                    && TaskCancelDeleteFileTokenSource != null)
                {
                    if (delayCount == 0)
                    {
                        var tokenSource = TaskCancelDeleteFileTokenSource;
                        if (tokenSource != null)
                        {
                            tokenSource.Cancel();
                        }
                    }
                    else
                    {
                        Task.Delay(1000).Wait();
                    }
                    delayCount++;
                }
            });
            Log("leave CancelDeleteFileAsync");           
        }

        #endregion
    }
}
