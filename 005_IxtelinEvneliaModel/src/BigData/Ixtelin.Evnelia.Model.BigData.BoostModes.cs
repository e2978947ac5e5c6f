/*
 * Selects between the Recommend and Custom boost modes.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum BoostModes
	{
		Recommend,
		Custom
	}
}
