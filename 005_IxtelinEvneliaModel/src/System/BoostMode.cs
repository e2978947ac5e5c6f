namespace Ixtelin.Evnelia.Model.System
{
    public enum BoostMode
    {
        /// <summary>
        /// 自动
        /// </summary>
        Auto,
        /// <summary>
        /// 自定义
        /// </summary>
        Custom
    }
}
