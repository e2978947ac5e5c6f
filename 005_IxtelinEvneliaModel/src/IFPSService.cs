/*
 * Declares one call to initialize the game catcher.
 */
namespace Ixtelin.Evnelia.Model
{
	public interface IFPSService
	{
		void InitGameCatcher();
	}
}
