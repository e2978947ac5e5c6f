/*
 * A single method; what refreshing means is left to the implementer.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// 导航目标自行处理VMFFrame的刷新
    /// </summary>
    public interface IViewRefresh
    {
        void Refresh();
    }
}
