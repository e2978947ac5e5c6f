/*
 * Pairs a target with the view VMFFrame stores for reuse.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class VMFFrameViewCache
    {
        public object Target { get; set; }

        public object View { get; set; }
    }
}
