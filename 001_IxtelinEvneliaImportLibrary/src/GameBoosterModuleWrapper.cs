using System;

namespace Ixtelin.Evnelia.ImportLibrary
{
    internal enum BoostType
    {
        Process,
        Service,
        Other
    }

    [Flags]
    public enum NativeBoostState : int
    {
        Invalid = 0x0000,
        Normal = 0x0001,
        Boosted = 0x0002,
        Stoped = 0x0004
    }


    /// <summary>
    /// 游戏分类
    /// </summary>
    public enum GameCategory
    {
        None,
        Steam,
        Origin,
        Url
    }

    public struct DEV_BROADCAST_HANDLE
    {
        public int dbch_size;
        public int dbch_devicetype;
        public int dbch_reserved;
        public IntPtr dbch_handle;
        public IntPtr dbch_hdevnotify;
        public Guid dbch_eventguid;
        public long dbch_nameoffset;
        public byte dbch_data;
        public byte dbch_data1;
    }

    public enum NativeOperateResult : int
    {
        // Generic results
        Success = 0,

        Exception = 1,

        Unknown = 2,

        Busy = 3,

        IsNotinitialized = 4,

        True = 5,

        False = 6,

        // File status
        FileNotExist = 10,

        // link is nolonger valid
        InvalidLink = 11,

        //dir is nolonger exist
        InvalidDir = 12,

        // app is unistalled
        IsUninstallApp = 13,

        //invalid field
        InvalidField = 14,

        //invalid params
        InvalidParams = 15,

        //invalid product code
        InvalidCode = 16,

        //invalid file format
        ErrorInvalidFileFormat = 17,

        // Input output status
        BufferTooSmall = 20,

        // Xml is error
        InvalidXml = 21,

        //Game already added
        GameAlreadyAdded = 30,

        Exist = GameAlreadyAdded,

        //Download faild
        DownloadFailed = 41,

        EmptyUpdateerIni = 90,

        CrypteNotFind = 91,
    }
}
