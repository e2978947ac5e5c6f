using System;
using System.Collections.Generic;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 取得节点的档案结果
    /// </summary>
    public class MetaFileInfoResult : BaseResult
    {
        /// <summary>
        /// 雲端路徑(不包含／請參考最上層根目錄)
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 档案大小(bytes)
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 是否為目錄
        /// </summary>
        public bool IsDir { get; set; }

        /// <summary>
        /// 应该要删除的档案
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 档案下载网址
        /// </summary>
        public string DownloadURL { get; set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public MetaFileInfoResult() : this(CustomErrorCodeEnum.UnknowError, 0, string.Empty, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="customErrorCode"></param>
        /// <param name="detailErrorCode"></param>
        /// <param name="resultDes"></param>
        /// <param name="ex"></param>
        public MetaFileInfoResult(CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex)
        {
            this.CustomErrorCode = customErrorCode;
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;

            this.FilePath = string.Empty;
            this.FileSize = 0;
            this.IsDir = false;
            this.IsDeleted = false;
            this.DownloadURL = string.Empty;
        }
    }
    /// <summary>
    /// 取得节点的档案资讯
    /// </summary>
    public class MetaFileInfo
    {
        /// <summary>
        /// 雲端路徑(不包含／請參考最上層根目錄)
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 档案名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 档案大小(bytes)
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 是否為目錄
        /// </summary>
        public bool IsDir { get; set; }

        /// <summary>
        /// 应该要删除的档案
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 档案下载网址
        /// </summary>
        public string DownloadURL { get; set; }

        /// <summary>
        /// 子目录底下的档案与目录
        /// </summary>
        public List<MetaFileInfo> Children { get; set; }
        public MetaFileInfo()
        {
            FilePath = string.Empty;
            FileSize = 0;
            IsDir = false;
            IsDeleted = false;
            DownloadURL = string.Empty;
            Children = new List<MetaFileInfo>();
        }
    }
}
