/*
 * Declares onboarding notifications: introduction closed, and a feature opened, completed or
 * skipped.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    public interface IOnboardingDetectModule : IDetectModule
    {
        void IntroductionClosed();
        void FeatureOpened(string featureName);
        void FeatureBeenGoThrough(string featureName);
        void FeatureSkipped(string featureName);
    } 
}
