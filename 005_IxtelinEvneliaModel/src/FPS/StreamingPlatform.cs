namespace Ixtelin.Evnelia.Model.FPS
{
    public enum StreamingPlatform
    {
        Twitch,
        Youtube,
        Azubu,//AZUBU
        IxtelinTV,
        Hitbox,//Hitbox
        Douyu, //斗鱼
        PandaTV,//熊猫
        CustomRTMP//自定义RTMP
    }
}
