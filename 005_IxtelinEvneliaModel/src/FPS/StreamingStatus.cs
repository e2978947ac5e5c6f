/*
 * Eight streaming states, numbered 0 (Connecting) to 7 (Complete) in declaration order.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum StreamingStatus
    {
        Connecting,
        Connected,
        TestingBandwidth,
        LiveStarting,
        Publishing,
        Ready,
        Live,
        Complete
    }
}
