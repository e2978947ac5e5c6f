/*
 * Playback states; Playing is 0 and therefore the default value.
 */
namespace Ixtelin.Evnelia.Model.Community
{
    public enum VideoPlayState
    {
        //播放
        Playing,
        //暂停
        Paused,
        //停止
        Stopped
    }
}
