/*
 * UI sources for an action; the Window record's schema lists these same symbols in the same order.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum UITypes
	{
		MainUI,
		SystrayMiniWindow,
		Systray,
		Auto
	}
}
