/*
 * Keeps onboarding events in memory: per-feature walkthrough actions (gone through, opened,
 * skipped) and the closing of the introduction. On serialization, the non-empty lists among the
 * two are written to two Avro files concurrently. The returned task completes once every started
 * write has finished.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class OnboardingDetectModule : BaseDetectModule, IOnboardingDetectModule
    {
        public const string OnboardingIntroductionFileName = "OnboardingIntroduction.avro";
        public const string OnboardingFeatureFileName = "OnboardingFeature.avro";

        /// <summary>
        /// Introduction and feature records are kept apart because each goes to its own file.
        /// </summary>
        List<OnboardingIntroduction> _introductions = new List<OnboardingIntroduction>();
        List<OnboardingFeature> _features = new List<OnboardingFeature>();

        public void FeatureBeenGoThrough(string featureName)
        {
            var feature = new OnboardingFeature
            {
                FeatureName = featureName,
                ActionType = OnboardingFeatureActionTypes.GoThrough
            };
            _features.Add(feature);
        }

        public void FeatureOpened(string featureName)
        {
            var feature = new OnboardingFeature
            {
                FeatureName = featureName,
                ActionType = OnboardingFeatureActionTypes.Open
            };
            _features.Add(feature);
        }

        public void FeatureSkipped(string featureName)
        {
            var feature = new OnboardingFeature
            {
                FeatureName = featureName,
                ActionType = OnboardingFeatureActionTypes.Skip
            };
            _features.Add(feature);
        }

        public void IntroductionClosed()
        {
            var introduction = new OnboardingIntroduction
            {
                ActionType = OnboardingIntroductionActionTypes.Close
            };
            _introductions.Add(introduction);
        }

        public override Task SerializeAvroDataToFileAync()
        {
            var introductionFilePath = Path.Combine(Directory, OnboardingIntroductionFileName);
            var featureFilePath = Path.Combine(Directory, OnboardingFeatureFileName);
            List<Task> tasks = new List<Task>();
            // Each write starts only for a non-empty list. Both writes can be in flight together
            // because they target different files.
            if (_introductions.Count > 0) tasks.Add(dcsService.SerializeAvroDataToFileAync(_introductions, DCSService.Metas, introductionFilePath));
            if (_features.Count > 0) tasks.Add(dcsService.SerializeAvroDataToFileAync(_features, DCSService.Metas, featureFilePath));
            // The combined task ends in error if either write fails; when no writes were started,
            // an already-completed task is returned instead.
            if (tasks.Count > 0) return Task.WhenAll(tasks);
            return Task.FromResult<object>(null);
        }
    }
}
