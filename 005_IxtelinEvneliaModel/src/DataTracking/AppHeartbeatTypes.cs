/*
 * String constants for the heartbeat kind; because they are const, their values are compiled into
 * every caller.
 */
using Ixtelin.Evnelia.Model.Core;


namespace Ixtelin.Evnelia.Model.DataTracking
{
    /// <summary>
    /// 程序心跳类型
    /// </summary>
    public static class AppHeartbeatTypes
    {
        public const string First = "first";
        public const string Normal = "normal";
    }
}
