using System;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 取得资料同步
    /// </summary>
    public class SyncFilesResult : BaseResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SyncFilesResult() : this(CustomErrorCodeEnum.UnknowError, 0, string.Empty, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="customErrorCode"></param>
        /// <param name="detailErrorCode"></param>
        /// <param name="resultDes"></param>
        /// <param name="ex"></param>
        public SyncFilesResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
        }
    }
}
