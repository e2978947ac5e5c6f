/*
 * Defines the shared vocabulary that social-network clients use: enums for the kind of post, the
 * outcome of a post or sign-in, the data format, send error codes and signature methods, plus the
 * ISNSClient contract. A caller builds a login URI, passes the page it lands on to
 * AnalyseLoginResult, then posts. Progress and completion arrive through the two events.
 */
using Ixtelin.SNS;
using System;
using System.Threading.Tasks;
using System.IO;


namespace Ixtelin.SNS
{
    public enum PostDataType
    {
        Text = 0,
        Pictrue = 1,
        Video = 2,
    }

    public enum ResultType
    {
        None = 0,
        Failed = 1,
        Succeed = 2,
        Canceled = 3,
    }

    /// <summary>
    /// AuthResult has the same names and numbers as ResultType but is a separate type, so a sign-in
    /// outcome can't be used as a post outcome without a cast.
    /// </summary>
    public enum AuthResult
    { 
        None = 0,
        Failed = 1,
        Succeed = 2,
        Canceled = 3,
    }

    public enum DataFormat
    {
        Json = 0,
        Xml = 1,
    }

    /// <summary>
    /// None is 0, the enum's default value, so an unset field of this type reads as "no error".
    /// </summary>
    public enum HttpSendErrorCode
    {
        None = 0,
        UnInitialiseAccessToken = 1,
        FileIllegal = 2,
        UnAuthorize = 3,
        AccessTokenTimeOut = 4,
        HttpError = 5,
    }

    public enum SignatureTypes
    {
        HMACSHA1 = 0,
        PLAINTEXT = 1,
        RSASHA1 = 2
    }

    public interface ISNSClient
    {
        void AuthenticationUriAsync(Action<AuthResult> oauthResult);
        void SetAcccount(string strAccount);
        void SetAccount(string strAccount, string accessToken, string refreshToken, string customKey = "", string customSecret = "");
        bool IsLogin(string strAccount);
        Task<bool> IsTokenTimeout();
        Task<bool> PostTextAsync(string message);
        Task<bool> PostPictrueAsync(string message, byte[] imageBytes, string imageType);
        /// <summary>
        /// Void overloads give the caller no result or Task to await, so their outcome can only
        /// come back through HttpSendComplete.
        /// </summary>
        void PostPictureBinaryAsync(string key, string message, MemoryStream imageBytes, string imageType);
        void PostPictrueAsync(string filePath, string message);
        Task<bool> PostVideoAsync(string message, byte[] videoBytes, string videoType);
        void PostVideoAsync(string filePath, string title, string description);
        void PostVideoBinaryAsync(string filePath, string title, string description);
        void PostVideoAsync(string filePath, string title, string description, string keywords, string category);
        void PostVideoBinaryAsync(string filePath, string title, string description, string keywords, string category);
        void CancelPostPicture();
        void CancelPostVideo();
        Uri GetLoginUri();
        Task<Uri> GetLoginUriAsync();
        /// <summary>
        /// The bool? return allows a third outcome, null, besides true and false.
        /// </summary>
        bool? AnalyseLoginResult(Uri feedbackFragment, string documentTitle = "");
        Task<bool?> AnalyseLoginResultAsync(Uri feedbackFragment, string documentTitle = "");
        event EventHandler<HttpSendProgressEventArgs> HttpSendProgress;
        event EventHandler<HttpSendResult> HttpSendComplete;
    }
}
