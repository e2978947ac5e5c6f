/*
 * Changed and Init actions for boost setting records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum BoostSettingActionTypes
	{
		Changed,
		Init
	}
}
