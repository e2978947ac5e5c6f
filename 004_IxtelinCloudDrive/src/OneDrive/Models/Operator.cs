namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// 档案操作者
    /// </summary>
    public class Operator
    {
        /// <summary>
        /// App访问ID与名称
        /// </summary>
        public OperatorInfo application { get; set; }
        /// <summary>
        /// 账号人名称ID栏位
        /// </summary>
        public OperatorInfo user { get; set; }
    }

    /// <summary>
    /// 会员帐户或app的资讯
    /// </summary>
    public class OperatorInfo
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string displayName { get; set; }
        /// <summary>
        /// 对应的ID
        /// </summary>
        public string id { get; set; }
    }
}
