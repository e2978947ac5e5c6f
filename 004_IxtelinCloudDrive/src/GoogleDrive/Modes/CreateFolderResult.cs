/*
 * Result of a folder creation: BaseResult's status fields plus the ID string, all filled in one
 * constructor, with the detail error code stored in HttpErrorCode.
 */
namespace Ixtelin.CloudDrive.GoogleDrive.Modes
{
    using System;
    using Ixtelin.CloudDrive.InterfaceDefine;
    public class CreateFolderResult : BaseResult
    {
        public string ID { get; set; }

        public CreateFolderResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex,string id)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
            this.ID = id;
        }
  
    }
}
