/*
 * How a boost started: automatically or manually, and from which UI.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum BoostTypes
	{
		AutoViaMainUI,
		AutoViaExternally,
		ManuallyViaMainUI,
		ManuallyViaSystray,
		ManuallyViaKeyboardShortcut
	}
}
