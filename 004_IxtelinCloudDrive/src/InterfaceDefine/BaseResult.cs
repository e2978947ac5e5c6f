using System;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 基础结果
    /// </summary>
    public class BaseResult
    {
        /// <summary>
        /// 专用错误代码
        /// </summary>
        public CustomErrorCodeEnum CustomErrorCode { get; set; }

        /// <summary>
        /// 底层的http错误代码
        /// </summary>
        public int HttpErrorCode { get; set; }

        /// <summary>
        /// 呼叫完成后，回传结果讯息
        /// </summary>
        public string ResultDescription { get; set; }

        /// <summary>
        /// 错误的时怕，可能会有Exception资讯，底层驱动程式，出现未知的exception异位情形
        /// </summary>
        public Exception Ex { get; set; }
    }
}
