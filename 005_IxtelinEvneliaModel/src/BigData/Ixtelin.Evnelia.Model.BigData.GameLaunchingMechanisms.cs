/*
 * Ways a game was launched: Software, SystrayMiniWindow or Externally.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameLaunchingMechanisms
	{
		Software,
		SystrayMiniWindow,
		Externally
	}
}
