/*
 * Declares one callback, OnRefresh, for a view to implement.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    public interface IAllVRView
    {
        void OnRefresh();
    }
}
