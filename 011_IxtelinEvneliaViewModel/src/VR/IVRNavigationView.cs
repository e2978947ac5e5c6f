/*
 * Callbacks a navigation view implements: initialization states, failures by text key, refresh and
 * home.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    public interface IVRNavigationView
    {
        void StateToInitializing();

        void StateToInitialized();

        void StateToInitializingFailed(string textKey);

        void StateRegionFailed(string textKey);

        void Refresh();

        void GoHome();
    }
}
