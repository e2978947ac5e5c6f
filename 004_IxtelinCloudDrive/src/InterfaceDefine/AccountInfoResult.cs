using System;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 取得账号资讯结果
    /// </summary>
    public class AccountInfoResult : BaseResult
    {
        /// <summary>
        /// 可用空间
        /// </summary>
        public long FreeSpace { get; set; }

        /// <summary>
        /// 已使用空间
        /// </summary>
        public long UsedSpace { get; set; }

        /// <summary>
        /// 总空间
        /// </summary>
        public long TotalSpace { get; set; }

        /// <summary>
        /// 帐号
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// AccountInfoResult
        /// </summary>        
        public AccountInfoResult() : this(CustomErrorCodeEnum.UnknowError, 0, string.Empty, null, 0, 0, 0)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="customErrorCode"></param>
        /// <param name="detailErrorCode"></param>
        /// <param name="resultDes"></param>
        /// <param name="ex"></param>
        /// <param name="freeSpace"></param>
        /// <param name="usedSpace"></param>
        /// <param name="totalSpace"></param>
        public AccountInfoResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex, long freeSpace, long usedSpace, long totalSpace)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
            this.FreeSpace = freeSpace;
            this.UsedSpace = usedSpace;
            this.TotalSpace = totalSpace;

            this.Email = null;
        }
    }
}
