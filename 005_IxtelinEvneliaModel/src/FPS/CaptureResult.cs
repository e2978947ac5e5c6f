/*
 * Capture outcomes; Success is 0 and the default, and DriveNotExist is 4.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum CaptureResult
    {
        Success,
        Failure,
        Busy,
        NoEncoder,
        /// <summary>
        /// 磁盘不可用(掉线)
        /// </summary>
        DriveNotExist
    }
}
