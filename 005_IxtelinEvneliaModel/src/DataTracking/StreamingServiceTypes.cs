/*
 * Streaming service names as capitalized string constants, compiled into callers.
 */
namespace Ixtelin.Evnelia.Model.DataTracking
{
    /// <summary>
    /// 直播服务类型
    /// </summary>
    public static class StreamingServiceTypes
    {
        public const string Youtube = "Youtube";
        public const string Azubu = "Azubu";
        public const string Twitch = "Twitch";
    }
}
