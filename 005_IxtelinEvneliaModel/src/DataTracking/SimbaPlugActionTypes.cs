/*
 * Two snake_case string constants for Simba plug-in and plug-out actions.
 */
namespace Ixtelin.Evnelia.Model.DataTracking
{
    /// <summary>
    /// Simba插拔类型
    /// </summary>
    public static class SimbaPlugActionTypes
    {
        public const string PlugIn = "plug_in";
        public const string PlugOut = "plug_out";
    }
}
