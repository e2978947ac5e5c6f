namespace Ixtelin.Evnelia.Model.Core
{
    public enum OperateResult
    {
        /// <summary>
        /// 操作成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 有异常
        /// </summary>
        Exception = 1,
        /// <summary>
        /// 未知错误
        /// </summary>
        Unknown = 2,
        /// <summary>
        /// 系统繁忙
        /// </summary>
        Busy = 3,
        /// <summary>
        /// 组件还没有初始化
        /// </summary>
        IsNotinitialized = 4,
        /// <summary>
        /// 表达式为真
        /// </summary>
        True = 5,
        /// <summary>
        /// 表达式为假
        /// </summary>
        False = 6,
        /// <summary>
        /// 文件不存在
        /// </summary>
        FileNotExist = 10,
        /// <summary>
        /// 无效的链接
        /// </summary>
        InvalidLink = 11,
        /// <summary>
        /// 无效的文件夹
        /// </summary>
        InvalidDir = 12,
        /// <summary>
        /// 正在卸载的应用程序
        /// </summary>
        IsUninstallApp = 13,
        /// <summary>
        /// 无效的字段
        /// </summary>
        InvalidField = 14,
        /// <summary>
        /// 无效的参数
        /// </summary>
        InvalidParams = 15,
        /// <summary>
        /// CRC校验失败
        /// </summary>
        InvalidCode = 16,
        /// <summary>
        /// 错误的文件格式
        /// </summary>
        ErrorInvalidFileFormat = 17,
        /// <summary>
        /// 缓冲区太小
        /// </summary>
        BufferTooSmall = 20,
        /// <summary>
        /// 无效的XML
        /// </summary>
        InvalidXml = 21,
        /// <summary>
        ///游戏已经添加
        /// </summary>
        GameAlreadyAdded=30,
        /// <summary>
        /// 下载失败
        /// </summary>
        DownloadFailed = 41,
        /// <summary>
        /// 空UpdateeIni
        /// </summary>
        EmptyUpdateerIni = 90,
        /// <summary>
        /// crype文件下载失败
        /// </summary>
        CrypteNotFind = 91
    }
}
