/*
 * Carries the outcome of a login: the shared BaseResult status fields plus an access token and a
 * refresh token. The parameterless constructor chains to the full one with UnknowError, zero,
 * empty strings and a null exception.
 */
using System;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 登入结果
    /// </summary>
    public class LoginResult : BaseResult
    {
        /// <summary>
        /// Empty string rather than null when built with the parameterless constructor.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Also defaults to an empty string.
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// LoginResult
        /// </summary>
        public LoginResult() : this(CustomErrorCodeEnum.UnknowError, 0, string.Empty, null, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Token Information
        /// </summary>
        /// <param name="customErrorCode"></param>
        /// <param name="detailErrorCode"></param>
        /// <param name="resultDes"></param>
        /// <param name="ex"></param>
        /// <param name="token"></param>
        /// <param name="refreshtoken"></param>
        public LoginResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex, string token, string refreshtoken)
        {
            // Arguments are stored unchecked, so a null token passed in stays null.
            this.Token = token;
            this.RefreshToken = refreshtoken; 
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            
            this.Ex = ex;
        }
    }
}
