/*
 * Process-monitor menu commands with fixed values 0 (Refresh) to 5 (Property); three of them pick
 * a sort order.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum ProcessMonitorContextMenuCmd
    {
        Refresh = 0,
        OpenFolder = 1,
        SortByProcessName = 2,
        SortByCupUsage = 3,
        SortByMemoryUsed = 4,
        Property = 5
    }
}
