/*
 * Onboarding step for the game-cast feature whose buttons depend on the activation info read when
 * the control loads. When IsPro is set only the GoIt button shows; otherwise only the Next button
 * shows. The visible button later decides how closing is reported. Each exit through Stop records
 * either a skip or a completed walk-through for "GameCastFeature" with the onboarding tracking
 * module, which then saves its data to file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.ActivationInfoService;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.Toolkit.Controls;

namespace Ixtelin.Evnelia.View.GameCast
{
    /// <summary>
    /// NewFeature1Step2.xaml 的交互逻辑
    /// </summary>
    public partial class NewFeature1Step2 : UserControl, IFeatureGuideContent
    {
        public NewFeature1Step2()
        {
            InitializeComponent();
        }

        public Action Next
        {
            get;
            set;
        }

        public Action Stop
        {
            get;
            set;
        }

        /// <summary>
        /// A null activation result is handled like a non-Pro one: Next stays and GoIt is hidden.
        /// For IsPro, Next is hidden and the early return leaves GoIt visible.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var activationInfo = (new ActivationService()).GetActivationInfo();

            if (activationInfo != null)
            {
                if (activationInfo.IsPro)
                {
                    NextButton.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            GoItButton.Visibility = Visibility.Collapsed;

        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.Stop != null)
            {
                this.Stop.Invoke();
                // The visible button reflects the choice made in UserControl_Loaded. Closing while
                // Next is shown (not Pro) counts as a skip, and closing when only GoIt is shown
                // counts as going through. If Loaded has not run, Next is still visible and a skip
                // is recorded.
                if (this.NextButton.Visibility == Visibility.Visible)
                    DataTracking_Feature(OnboardingFeatureActionTypes.Skip);
                else
                    DataTracking_Feature(OnboardingFeatureActionTypes.GoThrough);
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.Next != null)
            {
                this.Next.Invoke();
            }
        }

        /// <summary>
        /// Ends the guide as finished by stopping it and recording GoThrough; does nothing when
        /// Stop is null.
        /// </summary>
        private void GoItButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.Stop != null)
            {
                this.Stop.Invoke();
                DataTracking_Feature(OnboardingFeatureActionTypes.GoThrough);
            }
        }

        /// <summary>
        /// Fire-and-forget from the click handlers; a missing module or any other failure is caught
        /// and logged instead of reaching the UI.
        /// </summary>
        private async void DataTracking_Feature(OnboardingFeatureActionTypes actionType)
        {
            try
            {
                IOnboardingDetectModule onboardingDModule = DCSService.GetDetectModule<IOnboardingDetectModule>();
                if (onboardingDModule == null)
                    throw new Exception("Get IOnboardingDetectModule failed");
                // Action types other than these three record nothing, though the data is still
                // saved.
                if (actionType == OnboardingFeatureActionTypes.GoThrough)
                    onboardingDModule.FeatureBeenGoThrough("GameCastFeature");
                else if (actionType == OnboardingFeatureActionTypes.Skip)
                    onboardingDModule.FeatureSkipped("GameCastFeature");
                else if (actionType == OnboardingFeatureActionTypes.Open)
                    onboardingDModule.FeatureOpened("GameCastFeature");
                await onboardingDModule.SerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[NewFeature1Step2] DataTracking_Feature failed.\r\n{0}", ex), exceptionLog: true);
            }
        }
    }
}
