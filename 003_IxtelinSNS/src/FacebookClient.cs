/*
 * Signs a user in to Facebook and posts text, pictures and videos to their timeline through the
 * Graph API addresses of FacebookAPI. The sign-in page sends the browser back to the callback
 * address with the access token in its fragment (…login_success.html#access_token=…); a refusal
 * comes back as an error in the query. The token is kept per account in SNSFacebookProperty, which
 * forgets it after 120 minutes, so the user then signs in again. Uploads from a file stream in
 * chunks and report progress and completion through the events, keyed by the file path. A 401
 * answer clears the stored token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.SNS
{
    public class FacebookClient : SNSClient, ISNSClient
    {
        private readonly string AppKey;
        private readonly string AppSecret;
        private readonly string CallbackUri;
        private readonly string LoginUrl = Properties.Settings.Default.FacebookBaseAddress + "dialog/oauth";
        private readonly string Scope = "publish_actions";
        private string _account;
        /// <summary>
        /// The token of the last sign-in or IsLogin in this instance; when the stored one has expired
        /// since, a post reports AccessTokenTimeOut rather than UnInitialiseAccessToken.
        /// </summary>
        private string _accessToken;
        private CancellationTokenSource _ctsUploadPicture;
        private CancellationTokenSource _ctsUploadVideo;

        public FacebookClient()
        {
        }

        public FacebookClient(string account, string appKey, string appSecret, string callback)
        {
            if (string.IsNullOrEmpty(appKey))
                throw new ArgumentNullException("appKey can not be null or empty.");

            if (string.IsNullOrEmpty(callback))
                throw new ArgumentNullException("callback can not be null or empty.");

            if (string.IsNullOrEmpty(account))
                throw new ArgumentNullException("account can not be null or empty.");

            AppKey = appKey;
            AppSecret = appSecret;
            CallbackUri = callback;
            _account = account;
        }

        public override void SetAcccount(string strAccount)
        {
            if (string.IsNullOrEmpty(strAccount))
            {
                throw new ArgumentNullException("account can not be null or empty.");
            }
            _account = strAccount;
        }

        public override void SetAccount(string strAccount, string accessToken, string refreshToken, string customKey = "", string customSecret = "")
        {
            SetAcccount(strAccount);
            _accessToken = accessToken;
            SNSFacebookProperty.Save(strAccount, accessToken);
        }

        public override bool IsLogin(string strAccount)
        {
            if (string.IsNullOrEmpty(strAccount))
                return false;

            string token = SNSFacebookProperty.Get(strAccount).strAccessToken;
            if (string.IsNullOrEmpty(token))
                return false;

            _accessToken = token;
            return true;
        }

        /// <summary>
        /// Like TwitterClient's: true while a token for the account is stored and within its window.
        /// </summary>
        public override async Task<bool> IsTokenTimeout()
        {
            return await Task.Run(() => IsLogin(_account));
        }

        public override Uri GetLoginUri()
        {
            return new Uri(string.Format("{0}?client_id={1}&redirect_uri={2}&response_type=token&scope={3}",
                LoginUrl, Uri.EscapeDataString(AppKey), Uri.EscapeDataString(CallbackUri), Scope));
        }

        public override Task<Uri> GetLoginUriAsync()
        {
            return Task.FromResult(GetLoginUri());
        }

        /// <summary>
        /// Null for any page other than the callback; true when the callback carries a token, which
        /// is stored; false when it carries a refusal (for example error_reason=user_denied).
        /// </summary>
        public override bool? AnalyseLoginResult(Uri feedbackFragment, string documentTitle = "")
        {
            string url = feedbackFragment.GetLeftPart(UriPartial.Path);
            if (!url.Equals(CallbackUri, StringComparison.OrdinalIgnoreCase))
                return null;

            string fragment = feedbackFragment.Fragment.TrimStart('#');
            if (!fragment.Contains("access_token="))
                return false;

            IDictionary<string, string> pairs = UtilityHelper.GenerateQueryDictionary(fragment);
            _accessToken = pairs["access_token"];
            SNSFacebookProperty.Save(_account, _accessToken);
            return true;
        }

        public override Task<bool?> AnalyseLoginResultAsync(Uri feedbackFragment, string documentTitle = "")
        {
            return Task.FromResult(AnalyseLoginResult(feedbackFragment, documentTitle));
        }

        public override void AuthenticationUriAsync(Action<AuthResult> oauthResult)
        {
            try
            {
                if (IsLogin(_account))
                {
                    oauthResult(AuthResult.Succeed);
                    return;
                }
                ShowLoginWindow(GetLoginUri(), AnalyseLoginResult, oauthResult);
            }
            catch
            {
                oauthResult(AuthResult.Failed);
            }
        }

        public override async Task<bool> PostTextAsync(string message)
        {
            string token = SNSFacebookProperty.Get(_account).strAccessToken;
            if (string.IsNullOrEmpty(token))
                return false;

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, FacebookAPI.GetPostUri(PostDataType.Text)))
            {
                request.Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "message", message },
                    { "access_token", token }
                });
                try
                {
                    using (HttpClient client = new HttpClient())
                    using (HttpResponseMessage response = await client.SendAsync(request))
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                            SNSFacebookProperty.ClearSession();

                        response.EnsureSuccessStatusCode();
                        return !string.IsNullOrEmpty(await response.Content.ReadAsStringAsync());
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        public override async Task<bool> PostPictrueAsync(string message, byte[] imageBytes, string imageType)
        {
            return await PostMediaBytesAsync(PostDataType.Pictrue, string.Empty, message, null, imageBytes, imageType, new CancellationTokenSource()) != null;
        }

        public override async void PostPictureBinaryAsync(string key, string message, MemoryStream imageBytes, string imageType)
        {
            await PostMediaBytesAsync(PostDataType.Pictrue, key, message, null, imageBytes.ToArray(), imageType, new CancellationTokenSource());
        }

        /// <summary>
        /// Returns before the upload ends; the outcome comes through HttpSendComplete, keyed by the
        /// file path.
        /// </summary>
        public override async void PostPictrueAsync(string filePath, string message)
        {
            _ctsUploadPicture = new CancellationTokenSource();
            await PostMediaFileAsync(PostDataType.Pictrue, filePath, message, null, _ctsUploadPicture);
        }

        public override async Task<bool> PostVideoAsync(string message, byte[] videoBytes, string videoType)
        {
            _ctsUploadVideo = new CancellationTokenSource();
            return await PostMediaBytesAsync(PostDataType.Video, string.Empty, message, string.Empty, videoBytes, videoType, _ctsUploadVideo) != null;
        }

        public override async void PostVideoAsync(string filePath, string title, string description, string keywords, string category)
        {
            _ctsUploadVideo = new CancellationTokenSource();
            await PostMediaFileAsync(PostDataType.Video, filePath, description, title, _ctsUploadVideo);
        }

        public override void PostVideoBinaryAsync(string filePath, string title, string description, string keywords, string category)
        {
            PostVideoAsync(filePath, title, description, keywords, category);
        }

        public override void CancelPostPicture()
        {
            if (_ctsUploadPicture != null)
                _ctsUploadPicture.Cancel();
        }

        public override void CancelPostVideo()
        {
            if (_ctsUploadVideo != null)
                _ctsUploadVideo.Cancel();
        }

        #region Private methods

        private Task<string> PostMediaFileAsync(PostDataType type, string filePath, string message, string title, CancellationTokenSource cts)
        {
            string boundary = DateTime.Now.Ticks.ToString("x");
            string head = GetPostHead(type, filePath, boundary, message, title, Path.GetFileName(filePath));
            if (head == null)
                return Task.FromResult<string>(null);

            return PostFileAsync(new HttpRequestMessage(HttpMethod.Post, FacebookAPI.GetPostUri(type)), "multipart/form-data; boundary=" + boundary,
                head, filePath, GetPostEnd(boundary), cts, SNSFacebookProperty.ClearSession);
        }

        private Task<string> PostMediaBytesAsync(PostDataType type, string key, string message, string title, byte[] data, string fileType, CancellationTokenSource cts)
        {
            string boundary = DateTime.Now.Ticks.ToString("x");
            string head = GetPostHead(type, key, boundary, message, title, "file." + fileType);
            if (head == null)
                return Task.FromResult<string>(null);

            return PostStreamAsync(new HttpRequestMessage(HttpMethod.Post, FacebookAPI.GetPostUri(type)), "multipart/form-data; boundary=" + boundary,
                head, new MemoryStream(data), GetPostEnd(boundary), key, cts, SNSFacebookProperty.ClearSession);
        }

        /// <summary>
        /// The form fields before the file: the token, the message (a picture's caption or a video's
        /// description, left out when empty), a video's title, then the header of the "source" file
        /// part. Without a stored token it reports the failure under key and returns null.
        /// </summary>
        private string GetPostHead(PostDataType type, string key, string boundary, string message, string title, string fileName)
        {
            string token = SNSFacebookProperty.Get(_account).strAccessToken;
            if (string.IsNullOrEmpty(token))
            {
                HttpSendErrorCode code = string.IsNullOrEmpty(_accessToken) ? HttpSendErrorCode.UnInitialiseAccessToken : HttpSendErrorCode.AccessTokenTimeOut;
                OnHttpSendComplete(new HttpSendResult(ResultType.Failed, code, "no valid access token", key));
                return null;
            }

            string head = FormPart(boundary, "access_token", token);
            if (!string.IsNullOrEmpty(message))
                head += FormPart(boundary, type == PostDataType.Video ? "description" : "message", Uri.UnescapeDataString(message)); // callers escape '#' as %23
            if (!string.IsNullOrEmpty(title))
                head += FormPart(boundary, "title", title);
            return head + string.Format("--{0}\r\nContent-Disposition: form-data; name=\"source\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                boundary, fileName);
        }

        private static string GetPostEnd(string boundary)
        {
            return string.Format("\r\n--{0}--\r\n", boundary);
        }

        #endregion
    }
}
