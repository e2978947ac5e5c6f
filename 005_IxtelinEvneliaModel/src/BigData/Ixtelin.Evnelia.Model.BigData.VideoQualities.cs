/*
 * Four video quality levels, from Standard to UltraHigh.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum VideoQualities
	{
		Standard,
		High,
		VeryHigh,
		UltraHigh
	}
}
