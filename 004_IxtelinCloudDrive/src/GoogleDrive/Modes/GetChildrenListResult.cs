/*
 * ChildrenInfo describes one child entry, and ChildrenListResult wraps BaseResult status fields
 * with a list of those entries. The list starts empty, and the caller fills it after construction.
 */
namespace Ixtelin.CloudDrive.GoogleDrive.Modes
{
    using Ixtelin.CloudDrive.InterfaceDefine;
    using System;
    using System.Collections.Generic;

    public class ChildrenInfo
    {
        public string ID { get; set; }
        public bool IsDire { get; set; }
        public string DownloadUrl { get; set; }

        public string Title { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// FileSize is not a parameter here, so it stays 0 until set separately.
        /// </summary>
        public ChildrenInfo(string id, string downloadUrl, string title, bool isdir)
        {
            this.ID = id;
            this.DownloadUrl = downloadUrl;
            this.IsDire = isdir;
            this.Title = title;
        }  
    }

    public class ChildrenListResult : BaseResult
    {
        public List<ChildrenInfo> children { get; set; }
       

        public ChildrenListResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
            // Starting with an empty list rather than null lets callers add entries or iterate
            // even on an error result.
            this.children = new List<ChildrenInfo>();
        }

    }
}
