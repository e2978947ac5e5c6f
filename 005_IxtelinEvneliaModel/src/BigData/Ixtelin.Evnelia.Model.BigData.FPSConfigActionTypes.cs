/*
 * Changed and Init actions for FPS config records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum FPSConfigActionTypes
	{
		Changed,
		Init
	}
}
