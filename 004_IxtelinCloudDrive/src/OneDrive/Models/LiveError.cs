namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// 错误讯息
    /// </summary>
    public class LiveError
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 错误讯息
        /// </summary>
        public string message { get; set; }
    }
}
