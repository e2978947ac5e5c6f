/*
 * A single read-only flag that a navigation target exposes to the frame.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// 导航目标要求VMFFrame缓存其视图
    /// </summary>
    public interface IViewCache
    {
        bool IsCacheView { get; }
    }
}
