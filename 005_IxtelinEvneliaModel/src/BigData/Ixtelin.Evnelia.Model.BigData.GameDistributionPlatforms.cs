/*
 * Game distribution platforms, with Direct first and Unkown last.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameDistributionPlatforms
	{
		Direct,
		Origin,
		Steam,
		GameFly,
		Playfire,
		BattleNet,
		Uplay,
		Unkown
	}
}
