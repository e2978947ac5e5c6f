/*
 * Reports how far a send has got: bytes sent, the percentage and the total, with the key (OnlyKey)
 * of the upload it belongs to, so a listener can tell concurrent uploads apart.
 */
using System;

namespace Ixtelin.SNS
{
    public class HttpSendProgressEventArgs : EventArgs
    {
        public long TransferredBytes { get; private set; }

        public long TotalBytes { get; private set; }

        public int ProgressPercentage { get; private set; }

        public string OnlyKey { get; private set; }

        public HttpSendProgressEventArgs(long bytesTransferred, int progressPercentage, long totalBytes, string onlyKey)
        {
            this.TransferredBytes = bytesTransferred;
            this.ProgressPercentage = progressPercentage;
            this.TotalBytes = totalBytes;
            this.OnlyKey = onlyKey;
        }
    }
}
