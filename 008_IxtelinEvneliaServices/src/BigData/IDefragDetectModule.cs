/*
 * Extends IDetectModule with two parameterless calls, one for defrag runs and one for custom
 * folders.
 */
namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IDefragDetectModule : IDetectModule
    {
        void PerformDefrag();
        void AddCustomFolder(); 
    }
}
