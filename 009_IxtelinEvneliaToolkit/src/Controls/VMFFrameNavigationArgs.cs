/*
 * An immutable pair set once in the constructor; neither value is checked, so either may be null.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// 带参数的导航: GoToPage命令的参数, Target为导航目标, Args传给视图映射函数
    /// </summary>
    public class VMFFrameNavigationArgs
    {
        public VMFFrameNavigationArgs(object target, object args)
        {
            Target = target;
            Args = args;
        }

        public object Target { get; private set; }

        public object Args { get; private set; }
    }
}
