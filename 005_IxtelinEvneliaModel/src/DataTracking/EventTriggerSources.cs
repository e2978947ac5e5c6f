/*
 * Lowercase string constants naming what triggered an event; because they are consts, changing a
 * value means rebuilding every assembly that uses them.
 */
namespace Ixtelin.Evnelia.Model.DataTracking
{
    /// <summary>
    /// 事件触发来源
    /// </summary>
    public static class EventTriggerSources
    {
        public const string MainWindow = "main_window";
        public const string Systray = "systray";
        public const string SystrayMinWindow = "systray_min_window";

        /// <summary>
        /// 自动触发
        /// </summary>
        public const string Auto = "auto";
    }
}
