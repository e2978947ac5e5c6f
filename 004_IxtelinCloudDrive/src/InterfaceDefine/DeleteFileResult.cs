using System;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 取得删除档案回应讯息
    /// </summary>
    public class DeleteFileResult : BaseResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteFileResult() : this(CustomErrorCodeEnum.UnknowError, 0, string.Empty, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="customErrorCode"></param>
        /// <param name="detailErrorCode"></param>
        /// <param name="resultDes"></param>
        /// <param name="ex"></param>
        public DeleteFileResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
        }
    }
}
