/*
 * Changed and Init actions for video setting records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum VideoSettingActionTypes
	{
		Changed,
		Init
	}
}
