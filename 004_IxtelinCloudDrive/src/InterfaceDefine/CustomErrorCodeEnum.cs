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
        UnknowError
    }
}
