using System;

namespace Ixtelin.CloudDrive.InterfaceDefine
{
    /// <summary>
    /// 传送封包进度回报讯息物件
    /// </summary>
    public class HttpSendProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 已经上传多少数量讯息(單位 Bytes)
        /// </summary>
        public long TransferredBytes { get; private set; }

        /// <summary>
        /// 要被传送总数量讯息(單位 Bytes)
        /// </summary>
        public long TotalBytes { get; private set; }

        /// <summary>
        /// 目前上传的进度百分比
        /// </summary>
        public int ProgressPercentage { get; private set; }

        /// <summary>
        /// constructor
        /// </summary>
        public HttpSendProgressEventArgs()
        {
        }

        /// <summary>
        /// 传送封包进度回报讯息物件
        /// </summary>
        /// <param name="bytesTransferred"></param>
        /// <param name="progressPercentage"></param>
        /// <param name="totalBytes"></param>
        public HttpSendProgressEventArgs(long bytesTransferred, int progressPercentage, long totalBytes)
        {
            this.TransferredBytes = bytesTransferred;
            this.ProgressPercentage = progressPercentage;
            this.TotalBytes = totalBytes;
        }
    }
}
