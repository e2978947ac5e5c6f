/*
 * Changed and Init actions for deals setting records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum DealsSettingActionTypes
	{
		Changed,
		Init
	}
}
