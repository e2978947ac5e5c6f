/*
 * How a restore ran: Auto, or manually from one of three UIs.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum RestoreTypes
	{
		Auto,
		ManuallyViaMainUI,
		ManuallyViaSystray,
		ManuallyViaKeyboardShortcut
	}
}
