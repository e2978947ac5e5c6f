/*
 * Carries the result of listing a folder: the files and folders found, plus the error fields
 * shared through BaseResult. The parameterless constructor builds an empty list marked
 * UnknowError, so a new result reads as failed until it is filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 取得目录下所有档案与目录的结果
    /// </summary>
    public class MetaFileInfosResult : BaseResult
    {
        /// <summary>
        /// 目录下的档案与目录(目录的 FileSize 为其下所有档案大小之和)
        /// </summary>
        public List<MetaFileInfo> MetaFileInfos { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public MetaFileInfosResult() : this(new MetaFileInfo[] { }, CustomErrorCodeEnum.UnknowError, 0, string.Empty, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MetaFileInfosResult(IEnumerable<MetaFileInfo> metaFileInfos, CustomErrorCodeEnum customErrorCode, int detailErrorCode, string resultDes, Exception ex)
        {
            // ToList copies the sequence into a new list, so later changes to the source don't
            // reach MetaFileInfos; a null argument throws ArgumentNullException.
            this.MetaFileInfos = metaFileInfos.ToList();
            this.CustomErrorCode = customErrorCode;
            // The detail code given to the constructor is stored as HttpErrorCode.
            this.HttpErrorCode = detailErrorCode;
            this.ResultDescription = resultDes;
            this.Ex = ex;
        }
    }
}
