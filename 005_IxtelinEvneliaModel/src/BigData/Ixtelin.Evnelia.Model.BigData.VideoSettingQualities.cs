/*
 * Five video setting quality levels, from Highest down to Lowest.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum VideoSettingQualities
	{
		Highest,
		High,
		Normal,
		Low,
		Lowest
	}
}
