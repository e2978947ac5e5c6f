/*
 * Result of checking an upload ID: the shared BaseResult status fields plus a StartBytes value,
 * all set in the constructor.
 */
namespace Ixtelin.CloudDrive.GoogleDrive.Modes
{
    using Ixtelin.CloudDrive.InterfaceDefine;
    using System;

    public class CheckUploadIDInvalidResult : BaseResult
    {
        /// <summary>
        /// Byte count supplied by the caller, stored as given with no range check.
        /// </summary>
        public long StartBytes { get; set; }

        public CheckUploadIDInvalidResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex, long startBytes)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
            this.StartBytes = startBytes;
        }
    }
}
