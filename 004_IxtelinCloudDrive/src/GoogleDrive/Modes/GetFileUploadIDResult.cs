/*
 * Result of requesting an upload ID: BaseResult's error code, HTTP code, description and
 * exception, plus the uploadID string, all set in one constructor.
 */
namespace Ixtelin.CloudDrive.GoogleDrive.Modes
{
    using Ixtelin.CloudDrive.InterfaceDefine;
    using System;

    public class GetFileUploadIDResult : BaseResult
    {
        public string uploadID { get; set; }

        public GetFileUploadIDResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex, string id)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
            this.uploadID = id;
        }
    }
}
