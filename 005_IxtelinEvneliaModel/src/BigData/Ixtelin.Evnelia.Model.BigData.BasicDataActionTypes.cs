/*
 * Changed and Init actions for basic data records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum BasicDataActionTypes
	{
		Changed,
		Init
	}
}
