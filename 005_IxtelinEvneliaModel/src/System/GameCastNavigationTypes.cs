/*
 * GameCast pages with fixed values from 0 (InGame) to 7 (FPS).
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum GameCastNavigationTypes
    {
        InGame = 0,
        Recordings = 1,
        ShortcutKeys = 2,
        Stream = 3,
        Webcam = 4,
        Capture = 5,
        Devices = 6,
        FPS = 7
    }
}
