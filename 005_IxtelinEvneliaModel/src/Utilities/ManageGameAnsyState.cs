
namespace Ixtelin.Evnelia.Model.Utilities
{
    public enum ManageGameAnsyState
    {
        /// <summary>
        /// 开始扫描
        /// </summary>
        AnsyState_Detecting,
        /// <summary>
        /// 正在更新
        /// </summary>
        AnsyState_Ansying,
        /// <summary>
        /// 更新失败
        /// </summary>
        AnsyState_Faild,
        /// <summary>
        /// 更新成功
        /// </summary>
        AnsyState_Sucessed,
        /// <summary>
        /// 停止扫描
        /// </summary>
        AnsyState_Stop,
        /// <summary>
        /// 等待刷新
        /// </summary>
        AnsyState_None
    }
}
