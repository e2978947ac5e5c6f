/*
 * Simba plug events: PlugIn and PlugOut.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum SimbaPlugEventActionTypes
	{
		PlugIn,
		PlugOut
	}
}
