/*
 * Signs a user in to Twitter with OAuth 1.0 and posts status text, pictures and videos on their
 * behalf. The sign-in runs in order: GetLoginUriAsync fetches a request token and builds the
 * authorize address, the browser window returns a verifier to AnalyseLoginResultAsync, and
 * GetAccessToken swaps that verifier for access tokens that are saved per account in
 * SNSTwitterProperty. Every signed call shares the same steps: sorted OAuth parameters form a
 * signature base string, HMAC-SHA1 signs it with the consumer secret and token secret, and the
 * result goes into an Authorization header. Uploads from a file stream in chunks on a worker
 * thread and report progress and completion through events keyed by OnlyKey, while in-memory video
 * uploads are cancelled through _ctsUploadVideo.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;

namespace Ixtelin.SNS
{
    public class TwitterClient : SNSClient, ISNSClient
    {
        private readonly string OAuthCallback;
        private string ConsumerKey;
        private string ConsumerSecret;
        private readonly string OAuthVersion = "1.0";
        private readonly string RequestTokenUrl = Properties.Settings.Default.TwitterBaseAddress + "oauth/request_token";
        private readonly string AuthorizeUrl = Properties.Settings.Default.TwitterBaseAddress + "oauth/authorize";
        private readonly string AccessTokenUrl = Properties.Settings.Default.TwitterBaseAddress + "oauth/access_token";
        private readonly string TwitPicAPIKey = "YOUR_TWITPIC_API_KEY";
        /// <summary>
        /// Holds the request token from GetRequestToken until AnalyseLoginResultAsync overwrites it
        /// with the token returned on the callback address.
        /// </summary>
        private string _oauthToken;
        private string _oauthTokenSecret;
        private string _oauthVerifier;
        /// <summary>
        /// The access token and its secret sign every post; they come from GetAccessToken, from
        /// saved properties in IsLogin and AuthenticationUriAsync, or from SetAccount.
        /// </summary>
        private string _accessToken;
        private string _accessTokenSecret;
        private string _userId;
        private string _screenName;
        private string _account;
        /// <summary>
        /// Cached authorize address, so repeated calls to GetLoginUriAsync reuse one request token
        /// instead of fetching a new one.
        /// </summary>
        private Uri loginUri = null;

        /// <summary>
        /// Replaced on every PostVideoAsync call, so CancelPostVideo only cancels the most recent
        /// in-memory video upload.
        /// </summary>
        protected CancellationTokenSource _ctsUploadVideo;

        /// <summary>
        /// All three values are checked before any is stored, so a failed check leaves the instance
        /// unchanged.
        /// </summary>
        public TwitterClient(string account, string consumerKey, string consumerSecret)
        {
            if (string.IsNullOrEmpty(consumerKey))
                throw new ArgumentNullException("consumerKey can not be null or empty.");

            if (string.IsNullOrEmpty(consumerSecret))
                throw new ArgumentNullException("consumerSecret can not be null or empty.");

            if (string.IsNullOrEmpty(account))
                throw new ArgumentNullException("account can not be null or empty.");


            ConsumerKey = consumerKey;
            ConsumerSecret = consumerSecret;
            _account = account;
        }

        public TwitterClient()
        {
            // Size of the sign-in window that AuthenticationUriAsync passes to ViewController.
            ContentWinSize = new Size() { Width = 900, Height = 725 };
        }

        /// <summary>
        /// Sets the account.
        /// </summary>
        /// <param name="strAccount">The account.</param>
        /// <exception cref="System.ArgumentNullException">account can not be null or empty.</exception>
        public override void SetAcccount(string strAccount)
        {
            if (string.IsNullOrEmpty(strAccount))
            {
                throw new ArgumentNullException("account can not be null or empty.");
            }
            _account = strAccount;
        }


        /// <summary>
        ///保存Twitter登录账户，AccessToken，RefreshToken
        /// </summary>
        /// <param name="strAccount"> Twitter登录账户</param>
        /// <param name="accessToken">AccessToken</param>
        /// <param name="refreshToken">RefreshToken</param>
        public override void SetAccount(string strAccount, string accessToken, string refreshToken, string customKey = "", string customSecret = "")
        {
            // Throws before any token is assigned when strAccount is null or empty.
            SetAcccount(strAccount);
            _accessToken = accessToken;
            // The value passed as refreshToken is kept as the access token secret, which
            // GenerateSingnatrueKey puts after the ampersand of the signing key.
            _accessTokenSecret = refreshToken;
            // Consumer credentials are replaced only when given; left out, the client's own stay.
            if (!string.IsNullOrEmpty(customSecret))
                ConsumerSecret = customSecret;
            if (!string.IsNullOrEmpty(customKey))
                ConsumerKey = customKey;
        }

        public override bool IsLogin(string strAccount)
        {
            if (string.IsNullOrEmpty(strAccount))
            {
                return false;
            }
            else
            {
                // Login state comes from the saved properties for that account, not from the
                // in-memory fields; a hit also loads the saved tokens into this instance.
                SNSTwitterProperty.PropertyData data = SNSTwitterProperty.Get(strAccount);
                // Both saved values must differ from string.Empty; PostTextCore and
                // GetLoginUriAsync clear them to empty strings, which makes this return false.
                if (data.AccessToken != string.Empty &&
                    data.AccessTokenSecret != string.Empty)
                {
                    _accessToken = data.AccessToken;
                    _accessTokenSecret = data.AccessTokenSecret;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public override async Task<bool> IsTokenTimeout()
        {
            // Runs IsLogin for the current account on the thread pool; the result is true when
            // saved tokens exist.
            bool bRes = await Task.Run(() =>
            {
                return IsLogin(_account);
            });
            return bRes;
        }

        public override async Task<Uri> GetLoginUriAsync()
        {
            try
            {
                if (loginUri == null)
                {
                    // Fills _oauthToken, which becomes the single query parameter of the authorize
                    // address, for example AuthorizeUrl plus "?oauth_token=abc".
                    await GetRequestToken();
                    string oauthUri = string.Format("{0}?oauth_token={1}", AuthorizeUrl, _oauthToken);
                    loginUri = new Uri(oauthUri);
                }
                return loginUri;

            }
            catch
            {
                // Any failure in the request-token step clears the saved tokens for the account,
                // and the null return tells the caller no sign-in page is available.
                SNSTwitterProperty.Save(_account, string.Empty, string.Empty);
                return null;
            }
        }

        public override async Task<bool?> AnalyseLoginResultAsync(Uri feedbackFragment, string documentTitle = "")
        {
            string url = feedbackFragment.ToString();

            // Returns null, not false, for addresses without a verifier, so the caller can keep
            // waiting while the browser moves through other pages.
            if (url.Contains("oauth_verifier"))
            {
                // Expects the token first and the verifier second:
                // "…?oauth_token=abc&oauth_verifier=xyz" splits into "…?oauth_token=abc" and
                // "oauth_verifier=xyz", and the text after each '=' gives "abc" and "xyz".
                string[] tempResult = url.Split('&');
                _oauthToken = tempResult[0].Split(new[] { '=' }, 2)[1];
                _oauthVerifier = tempResult[1].Split(new[] { '=' }, 2)[1];
                // Exceptions from the access-token exchange are not caught here and reach the
                // caller.
                await GetAccessToken();
                return true;
            }
            else
            {
                return null;
            }
        }

        public override async void AuthenticationUriAsync(Action<AuthResult> oauthResult)
        {
            try
            {
                // With saved tokens the callback reports success at once and no window opens.
                SNSTwitterProperty.PropertyData data = SNSTwitterProperty.Get(_account);
                if (data.AccessToken != string.Empty &&
                    data.AccessTokenSecret != string.Empty)
                {
                    _accessToken = data.AccessToken;
                    _accessTokenSecret = data.AccessTokenSecret;
                    oauthResult(AuthResult.Succeed);
                    return;
                }
                var vc = ContentWinSize.IsEmpty ? new ViewController() : new ViewController(ContentWinSize);
                bool isSuccess = false;
                bool reported = false;
                // Clears cookies after the sign-in window closes so the next sign-in starts
                // without the previous browser session; failures there are ignored.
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
                
                // The page the authorize step sends the browser on to carries the verifier; its
                // exchange for access tokens decides the outcome and closes the window.
                vc.OAuthWebBrowser.FrameLoadStart += async (s, e) =>
                {
                    if (!e.Url.Contains("oauth_verifier"))
                        return;
                    bool? result = null;
                    try
                    {
                        result = await AnalyseLoginResultAsync(new Uri(e.Url));
                    }
                    catch
                    {
                    }
                    vc.OAuthWindow.Dispatcher.BeginInvoke(new Action(() => vc.OAuthWindow.Close()));
                    reported = true;
                    oauthResult(result == true ? AuthResult.Succeed : AuthResult.Failed);
                };

                Uri oauthUri = await GetLoginUriAsync();
                vc.OAuthWebBrowser.Address = oauthUri.AbsoluteUri;

                // ShowDialog blocks until the user closes the sign-in window; closed before the
                // verifier came, the sign-in is reported as cancelled.
                vc.OAuthWindow.ShowDialog();
                if (!reported)
                    oauthResult(AuthResult.Canceled);
            }
            catch
            {
                // An exception here leads to a Failed report.
                oauthResult(AuthResult.Failed);
            }

        }
        public override async Task<bool> PostTextAsync(string message)
        {
            if (message.Contains("http://"))
            {
                message = message.Replace("http://", "");
            }
            string oauth_nonce = GenerateOAuthNonce();
            string oauth_timestamp = GenerateTimestamp();

            // SortedDictionary keeps the parameters ordered by key, which the OAuth signature base
            // string needs.
            SortedDictionary<string, string> header = new SortedDictionary<string, string>(){
				{"oauth_consumer_key",ConsumerKey},
				{"oauth_nonce",oauth_nonce},
				{"oauth_signature_method","HMAC-SHA1"},
				{"oauth_timestamp",oauth_timestamp},
				{"oauth_token",_accessToken},
				{"oauth_version",OAuthVersion
                }
			};
            var combinedDictionaries = new SortedDictionary<string, string>(header);

            // The status is escaped once here; the same escaped text is signed below and sent in
            // the query string by PostTextCore, so signature and request match.
            string postData = Uri.EscapeDataString(message);

            // Only the copy gets the status, so the Authorization header below lists OAuth
            // parameters alone while the signature covers both.
            combinedDictionaries.Add("status", postData);
            string postUrl = TwitterAPI.GetPostUri(PostDataType.Text);

            // Base string is method, escaped URL and escaped parameter string joined by '&', as
            // OAuth 1.0 defines it.
            string signatureBase = "POST&" + Uri.EscapeDataString(postUrl) + "&" + Uri.EscapeDataString(UtilityHelper.ToQuery(combinedDictionaries));
            string signatrueKey = GenerateSingnatrueKey();
            string signature = SignatrueInputString(signatrueKey, signatureBase);
            // Each value is escaped again on insertion, so the header carries percent-encoded
            // values inside quotes.
            string authorizationFormat = "OAuth oauth_consumer_key=\"{0}\", oauth_nonce=\"{1}\", oauth_signature=\"{2}\", oauth_signature_method=\"{3}\", oauth_timestamp=\"{4}\", oauth_token=\"{5}\", oauth_version=\"{6}\"";

            string authorizationHeader = string.Format(authorizationFormat,
                Uri.EscapeDataString(ConsumerKey),
                Uri.EscapeDataString(oauth_nonce),
                Uri.EscapeDataString(signature),
                Uri.EscapeDataString("HMAC-SHA1"),
                Uri.EscapeDataString(oauth_timestamp),
                Uri.EscapeDataString(_accessToken),
                Uri.EscapeDataString(OAuthVersion)
            );
            bool res = await PostTextCore(postUrl, authorizationHeader, postData);
            return res;
        }

        public override async Task<bool> PostPictrueAsync(string message, byte[] imageBytes, string imageType)
        {
            if (message.Contains("http://"))
            {
                message = message.Replace("http://", "");
            }
            // The current tick count in hex serves as the multipart boundary, different for each
            // call.
            string boundary = DateTime.Now.Ticks.ToString("x");
            string postUrl = TwitterAPI.GetPostUri(PostDataType.Pictrue);
            // The body carries the credentials as form fields built by
            // GeneratePostImageOrVideoData rather than as an OAuth Authorization header.
            byte[] postData = await GeneratePostImageOrVideoData(imageBytes, message, imageType, boundary, postUrl);


            bool res = await HttpClientHelper.PostMultipartFormDataAsync(postUrl, postData, boundary);
            return res;
        }

        public override async void PostPictureBinaryAsync(string key, string message, MemoryStream imageBytes, string imageType)
        {
        }

        /// <summary>
        /// Returns to the caller before the upload ends; success, failure or cancellation is
        /// reported only through OnHttpSendComplete, keyed by the file path in OnlyKey.
        /// </summary>
        public override async void PostPictrueAsync(string filePath, string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                if (message.Contains("http://"))
                {
                    message = message.Replace("http://", "");
                }
            }
            OnlyKey = filePath;
            // Clears a cancel request left from an earlier upload before starting this one.
            _CancleUploadPicture = false;
            await Task.Run(() =>
            {
                SortedDictionary<string, string> header = new SortedDictionary<string, string>(){
				{"oauth_consumer_key",ConsumerKey},
				{"oauth_nonce",GenerateOAuthNonce()},
				{"oauth_signature_method","HMAC-SHA1"},
				{"oauth_timestamp",GenerateTimestamp()},
				{"oauth_token",_accessToken},
				{"oauth_version",OAuthVersion
                }
			};
                var combinedDictionaries = new SortedDictionary<string, string>(header);

                // Only the OAuth parameters are signed; the multipart fields are not part of the
                // signature.
                string postUrl = TwitterAPI.GetPostUri(PostDataType.Pictrue);
                string signatureBase = "POST&" + Uri.EscapeDataString(postUrl) + "&" + Uri.EscapeDataString(UtilityHelper.ToQuery(combinedDictionaries));
                string signatrueKey = GenerateSingnatrueKey();
                string signature = SignatrueInputString(signatrueKey, signatureBase);
                // The header lists the escaped parameters from UtilityHelper.ToQueryQuotationMark
                // followed by the escaped signature in quotes.
                string authorizationString = "OAuth " + UtilityHelper.ToQueryQuotationMark(header) + ", oauth_signature=\"" + Uri.EscapeDataString(signature) + "\"";
                string boundary = DateTime.Now.Ticks.ToString("x");
                string sendPictureHttpRequestHeader = GetSendPictureHttpHeader(boundary, message, filePath);
                string sendPictureHttpRequestEnd = GetSendPictureHttpEnd(boundary);

                byte[] byHeader = Encoding.UTF8.GetBytes(sendPictureHttpRequestHeader);
                // The closing part is plain ASCII, while the opening part may carry a non-ASCII
                // status and is encoded as UTF-8 so its byte count matches what is sent.
                byte[] byEnd = Encoding.ASCII.GetBytes(sendPictureHttpRequestEnd);

                HttpWebRequest httpWebRequest = null;
                FileStream fs = null;
                BinaryReader binaryReader = null;


                WebResponse response = null;
                Stream stream = null;
                StreamReader sr = null;

                double uploadTota = 0;


                try
                {
                    fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(postUrl));
                    httpWebRequest.Method = "POST";
                    // With write buffering off the request streams straight to the network, which
                    // needs ContentLength set before GetRequestStream.
                    httpWebRequest.AllowWriteStreamBuffering = false;
                    httpWebRequest.Timeout = -1;
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                    // Length is the exact sum of the opening part, the file and the closing part;
                    // sending fewer bytes makes the request fail.
                    httpWebRequest.ContentLength = fs.Length + byHeader.Length + byEnd.Length;
                    httpWebRequest.Headers.Add("Authorization", authorizationString);
                    double TotalByte = byHeader.Length + byEnd.Length + fs.Length;
                    // Reads the file in 40,960-byte chunks; the first chunk is read before the
                    // loop so the loop condition can test its length.
                    int bufferSize = 5 * 8192;
                    byte[] byBuffer = new byte[bufferSize];
                    binaryReader = new BinaryReader(fs);

                    //读取流

                    int packet = binaryReader.Read(byBuffer, 0, bufferSize);
                    using (Stream requestStream = httpWebRequest.GetRequestStream())
                    {
                        requestStream.Write(byHeader, 0, byHeader.Length);
                        uploadTota += byHeader.Length;
                        while (packet > 0)
                        {
                            // A cancel request stops writing chunks; with fewer bytes written than
                            // ContentLength, finishing the request throws and the catch below
                            // reports Canceled because the flag is set.
                            if (_CancleUploadPicture)
                            {
                                break;
                            }
                            if (requestStream.CanWrite)
                            {
                                requestStream.Write(byBuffer, 0, packet);
                                uploadTota += packet;
                                packet = binaryReader.Read(byBuffer, 0, bufferSize);
                            }
                            else
                            {
                                // When the stream cannot take data the loop waits and tries again
                                // without reading a new chunk.
                                Thread.Sleep(100);
                            }
                            // Progress is scaled to 0–50: with a 200-byte opening part, a
                            // 99,700-byte file and a 100-byte closing part the total is 100,000,
                            // and after the first chunk 41,160 × 50 / 100,000 gives 20.
                            int UploadSchedule = (int)(uploadTota * 50 / TotalByte);
                            OnHttpSendProgress(new HttpSendProgressEventArgs((long)uploadTota, UploadSchedule, (long)TotalByte, OnlyKey));
                        }
                        requestStream.Write(byEnd, 0, byEnd.Length);
                    }
                    response = httpWebRequest.GetResponse();

                    stream = response.GetResponseStream();
                    sr = new StreamReader(stream);

                    string responseStr = sr.ReadToEnd();

                    // The response body is read but not inspected; any response without an
                    // exception counts as success.
                    OnHttpSendComplete(new HttpSendResult(ResultType.Succeed, HttpSendErrorCode.None, null, OnlyKey));
                }
                catch (Exception ex)
                {
                    // The flag decides the outcome, so any exception after a cancel request is
                    // reported as Canceled.
                    if (_CancleUploadPicture)
                    {
                        OnHttpSendComplete(new HttpSendResult(ResultType.Canceled, HttpSendErrorCode.None, "task has been canceled", OnlyKey));
                    }
                    else
                    {
                        OnHttpSendComplete(new HttpSendResult(ResultType.Failed, HttpSendErrorCode.HttpError, ex.Message, OnlyKey));
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    if (response != null)
                    {
                        response.Close();
                    }
                    if (binaryReader != null)
                    {
                        binaryReader.Close();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    if (httpWebRequest != null)
                    {
                        httpWebRequest.Abort();
                    }
                    // Always sends a zeroed progress event for this key once the upload ends,
                    // whatever the outcome.
                    OnHttpSendProgress(new HttpSendProgressEventArgs(0, 0, 0, OnlyKey));
                }
            });
        }

        public override async Task<bool> PostVideoAsync(string message, byte[] videoBytes, string videoType)
        {
            string boundary = DateTime.Now.Ticks.ToString("x");
            // Videos use the same upload address and body layout as pictures.
            string postUrl = TwitterAPI.GetPostUri(PostDataType.Pictrue);
            byte[] postData = await GeneratePostImageOrVideoData(videoBytes, message, videoType, boundary, postUrl);
            _ctsUploadVideo = new CancellationTokenSource();
            // Progress events from the helper are passed through unchanged to OnHttpSendProgress.
            bool res = await HttpClientHelper.PostMultipartFormDataAsync(postUrl, postData, boundary, _ctsUploadVideo.Token, (args) =>
           {
               OnHttpSendProgress(args);
           });

            return res;
        }

        public override async void PostVideoAsync(string filePath, string title, string description, string keywords, string category)
        {
        }

        public override async void PostVideoBinaryAsync(string filePath, string title, string description, string keywords, string category)
        {
        }

        /// <summary>
        /// Written by CancelPostPicture and polled by the upload loop between chunks; it is reset
        /// at the start of each file upload.
        /// </summary>
        private bool _CancleUploadPicture = false;

        /// <summary>
        /// 取消发送图片给TwitPic
        /// </summary>
        public override void CancelPostPicture()
        {
            _CancleUploadPicture = true;
        }

        public override void CancelPostVideo()
        {
            if (_ctsUploadVideo != null)
                _ctsUploadVideo.Cancel();
        }

        /// <summary>
        /// 生成图片或媒体视频需要发送的内容
        /// </summary>
        /// <param name="binaryData">图片或视频二进制流</param>
        /// <param name="message">图片或视频的简短说明</param>
        /// <param name="fileType">图片或视频文件后缀</param>
        /// <param name="boundary">图片或媒体内容边框，相当于html标签</param>
        /// <param name="postUrl">发送图片或视频的URL</param>
        /// <returns></returns>
        private async Task<byte[]> GeneratePostImageOrVideoData(byte[] binaryData, string message, string fileType, string boundary,
            string postUrl)
        {
            // Runs on a worker task because the whole file is turned into text and back, which is
            // costly for large files.
            return await System.Threading.Tasks.Task<byte[]>.Factory.StartNew(() =>
            {
                // ISO-8859-1 maps each byte to one character and back, so the binary file survives
                // being placed in a StringBuilder and encoded again at the end.
                string encode = "iso-8859-1";

                var boundaryString = string.Format("--{0}", boundary);
                var boundaryStringClose = string.Format("--{0}--", boundary);

                var sb = new StringBuilder();
                sb.AppendLine(boundaryString);
                string contentType = "application/octet-stream";
                // The file part is named "media" with a file name built from the type, for example
                // "file.png" for "png".
                var contentDispostion = string.Format("Content-Disposition: file; name=\"{0}\"; filename=\"{1}\"", "media", string.Format("file.{0}", fileType));
                var strBuffer = System.Text.Encoding.GetEncoding(encode).GetString(binaryData);
                sb.AppendLine(contentDispostion);
                sb.AppendLine(string.Format("Content-Type: {0}", contentType));
                sb.AppendLine();
                // AppendLine puts a line break after the data, so the next boundary begins on its
                // own line.
                sb.AppendLine(strBuffer);

                sb.AppendLine(boundaryString);
                sb.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "key"));
                sb.AppendLine();
                sb.AppendLine(TwitPicAPIKey);

                sb.AppendLine(boundaryString);
                sb.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "consumer_token"));
                sb.AppendLine();
                sb.AppendLine(ConsumerKey);

                sb.AppendLine(boundaryString);
                sb.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "consumer_secret"));
                sb.AppendLine();
                sb.AppendLine(ConsumerSecret);

                sb.AppendLine(boundaryString);
                sb.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "oauth_token"));
                sb.AppendLine();
                sb.AppendLine(_accessToken);

                sb.AppendLine(boundaryString);
                sb.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "oauth_secret"));
                sb.AppendLine();
                sb.AppendLine(_accessTokenSecret);

                // The message part is added only when there is text; the parts before it are
                // always sent.
                if (!string.IsNullOrEmpty(message))
                {
                    sb.AppendLine(boundaryString);
                    sb.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"", "message"));
                    sb.AppendLine();
                    // The caption's UTF-8 bytes, carried through the ISO-8859-1 text like the file's.
                    sb.AppendLine(System.Text.Encoding.GetEncoding(encode).GetString(Encoding.UTF8.GetBytes(message)));

                }
                sb.AppendLine(boundaryStringClose);
                return System.Text.Encoding.GetEncoding(encode).GetBytes(sb.ToString());
            });

        }

        private async Task<bool> PostTextCore(string postUrl, string oauthHeader, string postData)
        {
            // The status goes in the query string of a POST with no body; postData is already
            // escaped by PostTextAsync.
            postData = string.Format("status={0}", postData);
            UriBuilder ub = new UriBuilder(postUrl);
            ub.Query = postData;
            string result = string.Empty;
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ub.Uri))
            {
                request.Headers.Add("Authorization", oauthHeader);

                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        var response = await client.SendAsync(request);

                        // A 401 clears the saved tokens so IsLogin and AuthenticationUriAsync
                        // treat the account as signed out next time.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            SNSTwitterProperty.Save(_account, "", "");
                        }

                        response.EnsureSuccessStatusCode();

                        result = await response.Content.ReadAsStringAsync();
                    }
                }
                catch
                {
                    result = string.Empty;
                }
                // Any exception, error status or empty response body gives false.
                return string.IsNullOrEmpty(result) ? false : true;
            }


        }

        private async Task GetAccessToken()
        {
            //1. Generate necessary header.
            SortedDictionary<string, string> dicCommonHeader = GenerateCommonHeader();
            // The access-token request adds the verifier and the request token to the five common
            // parameters before signing.
            dicCommonHeader.Add("oauth_verifier", _oauthVerifier);
            dicCommonHeader.Add("oauth_token", _oauthToken);
            string commonHeaderString = UtilityHelper.ToFormUrlEncodedQuery(dicCommonHeader);
            //2.Generate signature
            string sigBaseString = string.Format("POST&{0}&{1}", Uri.EscapeDataString(AccessTokenUrl), Uri.EscapeDataString(commonHeaderString));
            // This request is signed with the request token's secret.
            _accessTokenSecret = _oauthTokenSecret;
            string signatrueKey = GenerateSingnatrueKey();
            string oauthSignature = SignatrueInputString(signatrueKey, sigBaseString);
            //3.Request
            var keyValuePairs = await OAuthCore(AccessTokenUrl, commonHeaderString, oauthSignature);
            // Missing keys in the response throw KeyNotFoundException, which reaches
            // AnalyseLoginResultAsync's caller.
            _accessToken = keyValuePairs["oauth_token"];
            _accessTokenSecret = keyValuePairs["oauth_token_secret"];
            _userId = keyValuePairs["user_id"];
            _screenName = keyValuePairs["screen_name"];
            // Persists the new tokens under the account so later IsLogin calls find them.
            SNSTwitterProperty.Save(_account, _accessToken, _accessTokenSecret);

        }

        private async Task GetRequestToken()
        {
            //1. Generate necessary header.
            SortedDictionary<string, string> dicCommonHeader = GenerateCommonHeader();
            // The request-token call signs only the five common parameters, with no token.
            string commonHeaderString = UtilityHelper.ToFormUrlEncodedQuery(dicCommonHeader);

            //2.Generate signature
            string sigBaseString = string.Format("POST&{0}&{1}", Uri.EscapeDataString(RequestTokenUrl), Uri.EscapeDataString(commonHeaderString));
            string signatrueKey = GenerateSingnatrueKey();
            string oauthSignature = SignatrueInputString(signatrueKey, sigBaseString);

            //3.Request
            var keyValuePairs = await OAuthCore(RequestTokenUrl, commonHeaderString, oauthSignature);
            _oauthToken = keyValuePairs["oauth_token"];
            _oauthTokenSecret = keyValuePairs["oauth_token_secret"];

        }
        private async Task<IDictionary<string, string>> OAuthCore(string url, string commonHeaderString, string oauthSignature)
        {
            // Turns "OAuth a=1&b=2&oauth_signature=s" into "OAuth a=1,b=2,oauth_signature=s"; the
            // '&' in the parameter string is the only separator, so the values must not contain
            // '&'.
            string header = string.Format("OAuth {0}&oauth_signature={1}", commonHeaderString, Uri.EscapeDataString(oauthSignature)).Replace('&', ',');
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.Add("Authorization", header);
                string result = await HttpClientHelper.SendAsync(request);
                // The response body is parsed as a query string into the key-value pairs read by
                // GetRequestToken and GetAccessToken.
                return UtilityHelper.GenerateQueryDictionary(result);
            }
        }

        private SortedDictionary<string, string> GenerateCommonHeader()
        {
            // Each call makes a fresh timestamp and nonce, so every request is signed with new
            // values; the token is left for callers to add.
            SortedDictionary<string, string> headerPairs = new SortedDictionary<string, string>(){
				{"oauth_version",OAuthVersion},
				{"oauth_consumer_key",ConsumerKey},
				{"oauth_signature_method","HMAC-SHA1"},
				{"oauth_timestamp",GenerateTimestamp()},
				{"oauth_nonce",GenerateOAuthNonce()}
			};
            return headerPairs;
        }
        private string SignatrueInputString(string signatureKey, string signatureString)
        {
            // The key and base string are percent-encoded, so ASCII holds all their characters;
            // the 20-byte HMAC-SHA1 hash becomes a 28-character Base64 signature.
            HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.ASCII.GetBytes(signatureKey));
            return Convert.ToBase64String(hmacsha1.ComputeHash(Encoding.ASCII.GetBytes(signatureString)));
        }

        private string GenerateSingnatrueKey()
        {
            // The key is the escaped consumer secret and token secret joined by '&'; with a null
            // token secret the part after the ampersand is left empty.
            return string.Format("{0}&{1}", Uri.EscapeDataString(ConsumerSecret),
                _accessTokenSecret == null ? string.Empty : Uri.EscapeDataString(_accessTokenSecret));
        }

        private string GenerateOAuthNonce()
        {
            byte[] nonceBytes = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonceBytes);
            }
            // 16 random bytes become 32 hex digits once the dashes from BitConverter.ToString are
            // removed.
            return BitConverter.ToString(nonceBytes).Replace("-", string.Empty);
        }
        private String GenerateTimestamp()
        {
            // Seconds since the Unix epoch in UTC, rounded to a whole number by Convert.ToInt64.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();

        }

        private string GetSendPictureHttpHeader(string boundary, string description, string filePath)
        {

            StringBuilder builder = new StringBuilder();

            var s = "--" + boundary;
            // The status part is sent only when there is a description.
            if (!string.IsNullOrEmpty(description))
            {
                builder.AppendLine(s);
                builder.AppendLine("Content-Disposition: form-data; name=\"status\"");
                builder.AppendLine();
                // Callers send the text URL-escaped ('#' as %23); the form part carries it as typed.
                builder.AppendLine(Uri.UnescapeDataString(description));
            }

            string fileNmae = "vedio";
            // Takes the text after the last backslash as the file name, so "C:\pics\a.png" gives
            // "a.png"; with no backslash the index is -1 and the whole path is used, and only a
            // path starting with a backslash keeps the default name.
            int lastSeparatorIndex = filePath.LastIndexOf("\\");
            if (lastSeparatorIndex != 0)
            {
                fileNmae = filePath.Substring(lastSeparatorIndex + 1);
            }
            builder.AppendLine(s);
            builder.AppendLine("Content-Type: application/octet-stream");
            // The file part is named "media[]"; the raw file bytes follow the blank line appended
            // next.
            builder.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", "media[]", fileNmae));
            builder.AppendLine();

            return builder.ToString();
        }
        private string GetSendPictureHttpEnd(string boundary)
        {
            StringBuilder builder = new StringBuilder();
            // The leading line break ends the file data before the closing boundary
            // "--boundary--".
            builder.AppendLine();
            builder.AppendLine(string.Format("--{0}--", boundary));
            builder.AppendLine();
            return builder.ToString();
        }
    }
}
