/*
 * Result codes: Success is 0 and later members count up by one, while each alias shares its
 * target's value and so compares equal to it.
 */
namespace Ixtelin.CloudDrive.InterfaceDefine

{
    public enum CustomErrorCodeEnum
    {
        Success = 0,
        HttpError,
        Busy,
        Cancel,
        TimeOut,
        NotFound,
        Exception,
        NoLogin,
        UnknowError,
        CLOUD_COVER_FAILED,

        // Names the callers use for the same results.
        OK = Success,
        SUCCESS = Success,
        FILE_NOT_FAOUNT = NotFound,
        ErrorDirectory = NotFound,
        CLOUD_CANCEL = Cancel,
        OperationCancel = Cancel
    }
}
