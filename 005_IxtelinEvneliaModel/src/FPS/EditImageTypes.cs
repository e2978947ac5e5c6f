namespace Ixtelin.Evnelia.Model.FPS
{
    public enum EditImageTypes
    {
        /// <summary>
        /// BRB界面
        /// </summary>
        BRB,

        /// <summary>
        /// 通用水印界面
        /// </summary>
        WaterMark
    }
}
