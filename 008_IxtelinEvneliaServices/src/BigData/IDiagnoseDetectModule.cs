/*
 * Extends IDetectModule with a single parameterless call that marks a diagnose run.
 */
namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IDiagnoseDetectModule : IDetectModule
    {
        void PerformDiagnose();    
    }
}
