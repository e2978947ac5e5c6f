namespace Ixtelin.Evnelia.Model.System
{
    public enum ApplicationControlType
    {
        /// <summary>
        /// 编辑个人信息
        /// </summary>
        EditProfile,
        /// <summary>
        /// 最小化
        /// </summary>
        Minimize,
        /// <summary>
        /// 修改密码
        /// </summary>
        ChangePassword,
        /// <summary>
        /// 登出
        /// </summary>
        Logout,
        /// <summary>
        /// 直接退出程序
        /// </summary>
        ExitApp,
        /// <summary>
        /// 离线模式
        /// </summary>
        GoOffline
    }
}
