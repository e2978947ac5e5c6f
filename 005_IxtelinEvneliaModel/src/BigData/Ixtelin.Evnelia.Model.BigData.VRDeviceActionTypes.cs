/*
 * Add and Delete actions; VRDevice's schema lists the same symbols in order.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum VRDeviceActionTypes
	{
		Add,
		Delete
	}
}
