/*
 * Signs a user in to YouTube with Google's OAuth 2.0 for installed applications and uploads videos
 * through the YouTube data API version 2, whose requests carry the developer key. The sign-in page
 * ends on the out-of-band address and shows the result in its title ("Success code=…" or
 * "Denied error=…"); AnalyseLoginResult swaps that code for tokens. The long-lived refresh token is
 * kept per account in the YoutubeToken setting and exchanged for a fresh access token before each
 * upload. An upload sends the video's Atom entry (title, description, category, keywords) and the
 * file as one multipart/related body, streamed in chunks, with progress and completion reported
 * through the events keyed by the file path. A refused refresh token or a 401 ends the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Ixtelin.SNS
{
    public class YoutubeClient : SNSClient, ISNSClient
    {
        private const string SuccessTitle = "Success code=";
        private const string DeniedTitle = "Denied";
        private readonly string ClientId;
        private readonly string ClientSecret;
        private readonly string DevelopKey;
        private readonly string CallbackUri;
        private readonly string AuthorizeUrl = Properties.Settings.Default.GoogleAccountsBaseAddress + "o/oauth2/auth";
        private readonly string TokenUrl = Properties.Settings.Default.GoogleAccountsBaseAddress + "o/oauth2/token";
        private readonly string UploadUrl = Properties.Settings.Default.YoutubeUploadBaseAddress + "feeds/api/users/default/uploads";
        private readonly string Scope = "https://gdata.youtube.com";
        private string _account;
        private CancellationTokenSource _ctsUploadVideo;

        public YoutubeClient()
        {
        }

        public YoutubeClient(string account, string customKey, string customSecret, string developKey, string callback)
        {
            if (string.IsNullOrEmpty(customKey))
                throw new ArgumentNullException("customKey can not be null or empty.");

            if (string.IsNullOrEmpty(customSecret))
                throw new ArgumentNullException("customSecret can not be null or empty.");

            if (string.IsNullOrEmpty(account))
                throw new ArgumentNullException("account can not be null or empty.");

            ClientId = customKey;
            ClientSecret = customSecret;
            DevelopKey = developKey;
            CallbackUri = callback;
            _account = account;
        }

        #region Token

        /// <summary>
        /// Keeps the account's refresh token in the YoutubeToken setting, as the same record that
        /// SNSFacebookProperty stores; an empty account and token end the session.
        /// </summary>
        internal static void SaveToken(string strAccount, string refreshToken)
        {
            Properties.Settings.Default.YoutubeToken = UtilityHelper.Serialize(new SNSFacebookProperty.PropertyData(DateTime.Now, strAccount, refreshToken));
            Properties.Settings.Default.Save();
        }

        private static string GetToken(string strAccount)
        {
            try
            {
                var data = UtilityHelper.Deserialize<SNSFacebookProperty.PropertyData>(Properties.Settings.Default.YoutubeToken);
                if (data.strAccount == strAccount)
                    return data.strAccessToken ?? string.Empty;
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Posts the form to the token address and reads the JSON answer. A 400 or 401 (a code or
        /// refresh token the server refuses) gives null; other failures throw.
        /// </summary>
        private async Task<JObject> RequestTokenAsync(Dictionary<string, string> form)
        {
            form["client_id"] = ClientId;
            form["client_secret"] = ClientSecret;
            using (HttpClient client = new HttpClient())
            using (HttpResponseMessage response = await client.PostAsync(TokenUrl, new FormUrlEncodedContent(form)).ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized)
                    return null;

                response.EnsureSuccessStatusCode();
                return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        #endregion

        #region Sign-in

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
            SaveToken(strAccount, refreshToken);
        }

        public override bool IsLogin(string strAccount)
        {
            if (string.IsNullOrEmpty(strAccount))
                return false;

            return !string.IsNullOrEmpty(GetToken(strAccount));
        }

        /// <summary>
        /// Like TwitterClient's: true while a token for the account is stored.
        /// </summary>
        public override async Task<bool> IsTokenTimeout()
        {
            return await Task.Run(() => IsLogin(_account));
        }

        public override Uri GetLoginUri()
        {
            return new Uri(string.Format("{0}?client_id={1}&redirect_uri={2}&scope={3}&response_type=code&access_type=offline",
                AuthorizeUrl, Uri.EscapeDataString(ClientId), Uri.EscapeDataString(CallbackUri), Uri.EscapeDataString(Scope)));
        }

        public override Task<Uri> GetLoginUriAsync()
        {
            return Task.FromResult(GetLoginUri());
        }

        /// <summary>
        /// Null until the page title shows the result; then true once the code is swapped for a
        /// refresh token, which is stored, and false for a refusal or a code the server refuses.
        /// </summary>
        public override bool? AnalyseLoginResult(Uri feedbackFragment, string documentTitle = "")
        {
            documentTitle = documentTitle ?? string.Empty;
            if (documentTitle.StartsWith(DeniedTitle, StringComparison.Ordinal))
                return false;

            if (!documentTitle.StartsWith(SuccessTitle, StringComparison.Ordinal))
                return null;

            try
            {
                JObject result = RequestTokenAsync(new Dictionary<string, string>
                {
                    { "code", documentTitle.Substring(SuccessTitle.Length).Trim() },
                    { "redirect_uri", CallbackUri },
                    { "grant_type", "authorization_code" }
                }).GetAwaiter().GetResult();
                string refreshToken = result == null ? null : (string)result["refresh_token"];
                if (string.IsNullOrEmpty(refreshToken))
                    return false;

                SaveToken(_account, refreshToken);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override Task<bool?> AnalyseLoginResultAsync(Uri feedbackFragment, string documentTitle = "")
        {
            return Task.Run(() => AnalyseLoginResult(feedbackFragment, documentTitle));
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

        #endregion

        #region Post

        /// <summary>
        /// YouTube takes videos only: text and pictures are not posted.
        /// </summary>
        public override Task<bool> PostTextAsync(string message)
        {
            return Task.FromResult(false);
        }

        public override Task<bool> PostPictrueAsync(string message, byte[] imageBytes, string imageType)
        {
            return Task.FromResult(false);
        }

        public override void PostPictureBinaryAsync(string key, string message, MemoryStream imageBytes, string imageType)
        {
        }

        public override void PostPictrueAsync(string filePath, string message)
        {
        }

        public override async Task<bool> PostVideoAsync(string message, byte[] videoBytes, string videoType)
        {
            _ctsUploadVideo = new CancellationTokenSource();
            return await UploadAsync(string.Empty, new MemoryStream(videoBytes), "video." + videoType, message, string.Empty, string.Empty, string.Empty, _ctsUploadVideo);
        }

        /// <summary>
        /// Returns before the upload ends; the outcome comes through HttpSendComplete, keyed by the
        /// file path.
        /// </summary>
        public override async void PostVideoAsync(string filePath, string title, string description, string keywords, string category)
        {
            _ctsUploadVideo = new CancellationTokenSource();
            OnlyKey = filePath;
            if (!File.Exists(filePath))
            {
                OnHttpSendComplete(new HttpSendResult(ResultType.Failed, HttpSendErrorCode.FileIllegal, "file not found", filePath));
                return;
            }
            await UploadAsync(filePath, new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read), Path.GetFileName(filePath),
                title, description, keywords, category, _ctsUploadVideo);
        }

        public override void PostVideoBinaryAsync(string filePath, string title, string description, string keywords, string category)
        {
            PostVideoAsync(filePath, title, description, keywords, category);
        }

        public override void CancelPostPicture()
        {
        }

        public override void CancelPostVideo()
        {
            if (_ctsUploadVideo != null)
                _ctsUploadVideo.Cancel();
        }

        /// <summary>
        /// Gets an access token from the stored refresh token, then sends the Atom entry and the video.
        /// Without a stored token it fails with UnInitialiseAccessToken; a refused refresh token ends
        /// the session and fails with UnAuthorize.
        /// </summary>
        private async Task<bool> UploadAsync(string key, Stream video, string fileName, string title, string description, string keywords, string category,
            CancellationTokenSource cts)
        {
            string refreshToken = GetToken(_account);
            HttpSendErrorCode error = HttpSendErrorCode.UnInitialiseAccessToken;
            JObject token = null;
            if (!string.IsNullOrEmpty(refreshToken))
            {
                try
                {
                    token = await RequestTokenAsync(new Dictionary<string, string>
                    {
                        { "refresh_token", refreshToken },
                        { "grant_type", "refresh_token" }
                    });
                    error = HttpSendErrorCode.UnAuthorize;
                    if (token == null)
                        ClearYoutubeSession();
                }
                catch (Exception)
                {
                    error = HttpSendErrorCode.HttpError;
                }
            }
            if (token == null)
            {
                video.Dispose();
                OnHttpSendComplete(new HttpSendResult(ResultType.Failed, error, "no valid access token", key));
                return false;
            }

            XNamespace atom = "http://www.w3.org/2005/Atom";
            XNamespace media = "http://search.yahoo.com/mrss/";
            var group = new XElement(media + "group",
                new XElement(media + "title", new XAttribute("type", "plain"), title ?? string.Empty),
                new XElement(media + "description", new XAttribute("type", "plain"), Uri.UnescapeDataString(description ?? string.Empty))); // callers escape '#' as %23
            if (!string.IsNullOrEmpty(category))
                group.Add(new XElement(media + "category", new XAttribute("scheme", "http://gdata.youtube.com/schemas/2007/categories.cat"), category));
            if (!string.IsNullOrEmpty(keywords))
                group.Add(new XElement(media + "keywords", keywords));
            var entry = new XElement(atom + "entry", new XAttribute(XNamespace.Xmlns + "media", media), group);

            string boundary = DateTime.Now.Ticks.ToString("x");
            string head = string.Format("--{0}\r\nContent-Type: application/atom+xml; charset=UTF-8\r\n\r\n{1}\r\n--{0}\r\nContent-Type: application/octet-stream\r\nContent-Transfer-Encoding: binary\r\n\r\n",
                boundary, entry.ToString(SaveOptions.DisableFormatting));
            var request = new HttpRequestMessage(HttpMethod.Post, UploadUrl);
            request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + (string)token["access_token"]);
            request.Headers.TryAddWithoutValidation("GData-Version", "2");
            request.Headers.TryAddWithoutValidation("X-GData-Key", "key=" + DevelopKey);
            request.Headers.TryAddWithoutValidation("Slug", fileName);
            return await PostStreamAsync(request, "multipart/related; boundary=\"" + boundary + "\"", head, video, string.Format("\r\n--{0}--\r\n", boundary),
                key, cts, ClearYoutubeSession) != null;
        }

        #endregion
    }
}
