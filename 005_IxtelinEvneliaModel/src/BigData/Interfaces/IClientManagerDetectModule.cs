/*
 * Declares install and cancel events, each keyed by a name.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IClientManagerDetectModule : IDetectModule
	{
		void Install(string name);

		void Cancel(string name);
	}
}
