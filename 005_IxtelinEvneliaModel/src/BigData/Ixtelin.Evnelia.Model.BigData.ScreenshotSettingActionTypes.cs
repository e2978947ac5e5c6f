/*
 * Changed and Init actions for screenshot setting records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum ScreenshotSettingActionTypes
	{
		Changed,
		Init
	}
}
