/*
 * Event arguments carrying one cancellation flag, set at construction and read-only to outside
 * code.
 */
using System;

namespace Ixtelin.Evnelia.Model.Community
{
    public class DeleteFileTipViewClosedEventArgs : EventArgs
    {
        public bool IsCanceled { get; private set; }

        public DeleteFileTipViewClosedEventArgs(bool isCanceled)
        {
            this.IsCanceled = isCanceled;
        }
    }
}
