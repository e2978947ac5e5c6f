/*
 * Changed and Init actions for profile records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum ProfileActionTypes
	{
		Changed,
		Init
	}
}
