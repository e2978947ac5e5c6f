/*
 * Base of the social-network clients. It holds what every client shares: the sign-in window size,
 * the key (OnlyKey) that tells uploads apart in the progress and completion events, the cookie
 * clean-up after a sign-in, and the sign-out of Facebook and YouTube. The members each network does
 * its own way are abstract; the synchronous sign-in calls default to the asynchronous ones, and the
 * three-argument video posts to the five-argument ones without keywords or category.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;

namespace Ixtelin.SNS
{
    public abstract class SNSClient : ISNSClient
    {
        /// <summary>
        /// Size of the sign-in window; a zero width leaves the window's own size.
        /// </summary>
        public Size ContentWinSize { get; set; }

        /// <summary>
        /// Key of the current upload (its file path), carried by its progress and completion events.
        /// </summary>
        protected string OnlyKey { get; set; }

        public event EventHandler<HttpSendProgressEventArgs> HttpSendProgress;

        public event EventHandler<HttpSendResult> HttpSendComplete;

        #region Sign-in

        public abstract void AuthenticationUriAsync(Action<AuthResult> oauthResult);
        public abstract void SetAcccount(string strAccount);
        public abstract void SetAccount(string strAccount, string accessToken, string refreshToken, string customKey = "", string customSecret = "");
        public abstract bool IsLogin(string strAccount);
        public abstract Task<bool> IsTokenTimeout();
        public abstract Task<Uri> GetLoginUriAsync();
        public abstract Task<bool?> AnalyseLoginResultAsync(Uri feedbackFragment, string documentTitle = "");

        /// <summary>
        /// Runs the asynchronous form on the thread pool, so a caller on the UI thread does not wait
        /// on itself.
        /// </summary>
        public virtual Uri GetLoginUri()
        {
            return Task.Run(() => GetLoginUriAsync()).GetAwaiter().GetResult();
        }

        public virtual bool? AnalyseLoginResult(Uri feedbackFragment, string documentTitle = "")
        {
            return Task.Run(() => AnalyseLoginResultAsync(feedbackFragment, documentTitle)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Opens the sign-in window on loginUri. Each page the browser starts, and each title it shows,
        /// goes to analyse until it gives true or false, which closes the window. Once the window is
        /// closed oauthResult gets the outcome: Canceled when the user closed it first.
        /// </summary>
        protected void ShowLoginWindow(Uri loginUri, Func<Uri, string, bool?> analyse, Action<AuthResult> oauthResult)
        {
            var vc = ContentWinSize.IsEmpty ? new ViewController() : new ViewController(ContentWinSize);
            bool? result = null;
            Action<string, string> check = (url, title) =>
            {
                if (result != null || string.IsNullOrEmpty(url))
                    return;
                result = analyse(new Uri(url), title ?? string.Empty);
                if (result != null)
                {
                    vc.OAuthWindow.Dispatcher.BeginInvoke(new Action(() => vc.OAuthWindow.Close()));
                }
            };
            vc.OAuthWebBrowser.FrameLoadStart += (s, e) => check(e.Url, string.Empty);
            vc.OAuthWebBrowser.TitleChanged += (s, e) => check(vc.OAuthWebBrowser.Address, e.NewValue as string);
            vc.OAuthWindow.Closed += (s, e) =>
            {
                try
                {
                    DeleteCookie();
                }
                catch
                {
                }
            };
            vc.OAuthWebBrowser.Address = loginUri.AbsoluteUri;
            vc.OAuthWindow.ShowDialog();
            oauthResult(result == null ? AuthResult.Canceled : (result == true ? AuthResult.Succeed : AuthResult.Failed));
        }

        /// <summary>
        /// Deletes the browser's cookies, so the next sign-in does not reuse the last session.
        /// </summary>
        protected void DeleteCookie()
        {
            ICookieManager manager = Cef.GetGlobalCookieManager();
            if (manager != null)
            {
                manager.VisitAllCookies(new DeleteAllCookiesVisitor());
            }
        }

        private class DeleteAllCookiesVisitor : ICookieVisitor
        {
            public bool Visit(CefSharp.Cookie cookie, int count, int total, ref bool deleteCookie)
            {
                deleteCookie = true;
                return true;
            }
        }

        public static void ClearFacebookSession()
        {
            SNSFacebookProperty.ClearSession();
        }

        public static void ClearYoutubeSession()
        {
            YoutubeClient.SaveToken(string.Empty, string.Empty);
        }

        #endregion

        #region Post

        public abstract Task<bool> PostTextAsync(string message);
        public abstract Task<bool> PostPictrueAsync(string message, byte[] imageBytes, string imageType);
        public abstract void PostPictureBinaryAsync(string key, string message, MemoryStream imageBytes, string imageType);
        public abstract void PostPictrueAsync(string filePath, string message);
        public abstract Task<bool> PostVideoAsync(string message, byte[] videoBytes, string videoType);
        public abstract void PostVideoAsync(string filePath, string title, string description, string keywords, string category);
        public abstract void PostVideoBinaryAsync(string filePath, string title, string description, string keywords, string category);
        public abstract void CancelPostPicture();
        public abstract void CancelPostVideo();

        public virtual void PostVideoAsync(string filePath, string title, string description)
        {
            PostVideoAsync(filePath, title, description, string.Empty, string.Empty);
        }

        public virtual void PostVideoBinaryAsync(string filePath, string title, string description)
        {
            PostVideoBinaryAsync(filePath, title, description, string.Empty, string.Empty);
        }

        /// <summary>
        /// Sends request with head, the file at filePath and tail as one body of type contentType,
        /// keyed by the file path; a missing file is reported as Failed with FileIllegal.
        /// </summary>
        protected Task<string> PostFileAsync(HttpRequestMessage request, string contentType, string head, string filePath, string tail,
            CancellationTokenSource cts, Action onUnauthorized)
        {
            OnlyKey = filePath;
            if (!File.Exists(filePath))
            {
                OnHttpSendComplete(new HttpSendResult(ResultType.Failed, HttpSendErrorCode.FileIllegal, "file not found", filePath));
                return Task.FromResult<string>(null);
            }
            return PostStreamAsync(request, contentType, head, new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read), tail,
                filePath, cts, onUnauthorized);
        }

        /// <summary>
        /// Sends request with head, data and tail as one body of type contentType. Progress is
        /// reported per chunk under key; the outcome goes to HttpSendComplete: Succeed on a 2xx answer,
        /// Canceled once cts is cancelled, Failed with UnAuthorize on a 401 (after onUnauthorized has
        /// run) and with HttpError otherwise. Returns the answer body on success, else null.
        /// </summary>
        protected async Task<string> PostStreamAsync(HttpRequestMessage request, string contentType, string head, Stream data, string tail,
            string key, CancellationTokenSource cts, Action onUnauthorized)
        {
            try
            {
                var parts = new List<Stream>
                {
                    new MemoryStream(Encoding.UTF8.GetBytes(head)),
                    data,
                    new MemoryStream(Encoding.UTF8.GetBytes(tail))
                };
                using (request)
                using (HttpResponseMessage response = await HttpClientHelper.PostAsync(request, contentType, parts, key, cts.Token, OnHttpSendProgress))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        OnHttpSendComplete(new HttpSendResult(ResultType.Succeed, HttpSendErrorCode.None, body, key));
                        return body;
                    }
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        onUnauthorized();
                        OnHttpSendComplete(new HttpSendResult(ResultType.Failed, HttpSendErrorCode.UnAuthorize, body, key));
                    }
                    else
                    {
                        OnHttpSendComplete(new HttpSendResult(ResultType.Failed, HttpSendErrorCode.HttpError, body, key));
                    }
                }
            }
            catch (Exception ex)
            {
                if (cts.IsCancellationRequested)
                    OnHttpSendComplete(new HttpSendResult(ResultType.Canceled, HttpSendErrorCode.None, "task has been canceled", key));
                else
                    OnHttpSendComplete(new HttpSendResult(ResultType.Failed, HttpSendErrorCode.HttpError, ex.Message, key));
            }
            return null;
        }

        /// <summary>
        /// One multipart/form-data field: its boundary line, header, blank line and value.
        /// </summary>
        protected static string FormPart(string boundary, string name, string value)
        {
            return string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, name, value);
        }

        #endregion

        #region Events

        protected void OnHttpSendProgress(HttpSendProgressEventArgs args)
        {
            var handler = HttpSendProgress;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected void OnHttpSendComplete(HttpSendResult result)
        {
            var handler = HttpSendComplete;
            if (handler != null)
            {
                handler(this, result);
            }
        }

        #endregion
    }
}
