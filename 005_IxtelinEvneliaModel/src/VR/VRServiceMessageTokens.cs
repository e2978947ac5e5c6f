/*
 * Holds string keys for VR service messages covering remote and local init status and failures,
 * product add, delete, install and update, cover download, opening a product, and library add or
 * delete. Each value is distinct, starts with VRService_ and ends with Message.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    /// <summary>
    /// Because these are const, each value is copied into the calling assembly at compile time, so
    /// changing one means rebuilding every assembly that references it. Values do not always mirror
    /// member names: ProductCoverDownloadedMessageToken's value ends in
    /// ProductCoverDownloadMessage, so match on the string.
    /// </summary>
    public static class VRServiceMessageTokens
    {
        /// <summary>
        /// 服务器初始化化状态改变
        /// </summary>
        public const string RemoteInitStatusChangedMessageToken = "VRService_RemoteInitStatusChangedMessage";

        /// <summary>
        /// 服务器初始化失败
        /// </summary>
        public const string RemoteInitFailedMessageToken = "VRService_RemoteInitFailedMessage";

        /// <summary>
        /// 客户端初始化化状态改变
        /// </summary>
        public const string LocalInitStatusChangedMessageToken = "VRService_LocalInitStatusChangedMessage";

        /// <summary>
        /// 客户端初始化失败
        /// </summary>
        public const string LocalInitFailedMessageToken = "VRService_LocalInitFailedMessage";

        /// <summary>
        /// VR下载列表有改变
        /// </summary>
        public const string ProductAddMessageToken = "VRService_ProductAddMessage";

        /// <summary>
        /// 产品被删除消息
        /// </summary>
        public const string ProductDeleteMessageToken = "VRService_ProductDeleteMessage";

        /// <summary>
        /// 产品安装消息（主要用于VR树使用）
        /// </summary>
        public const string ProductInstalledMessageToken = "VRService_ProductInstalledMessage";

        /// <summary>
        /// 产品被更新消息
        /// </summary>
        public const string ProductUpdatedMessageToken = "VRService_ProductUpdatedMessage";

        /// <summary>
        /// 产品封面被下载消息
        /// </summary>
        public const string ProductCoverDownloadedMessageToken = "VRService_ProductCoverDownloadMessage";

        /// <summary>
        /// 产品被指定打开
        /// </summary>
        public const string OpenProductMessageToken = "VRService_OpenProductMessage";

        /// <summary>
        /// 产品被安装消息（主要用于VR库存使用）
        /// </summary>
        public const string LibraryAddMessageToken = "VRService_LibraryAddMessage";

        /// <summary>
        /// 产品被删除消息（主要用于VR库存使用）
        /// </summary>
        public const string LibraryDeleteMessageToken = "VRService_LibraryDeleteMessage";
    }
}
