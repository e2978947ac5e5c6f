/*
 * Declares a detect module with one event: performing a diagnose.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IDiagnoseDetectModule : IDetectModule
	{
		void PerformDiagnose();
	}
}
