/*
 * Hosts the in-game cast screen and controls its first-use tips, hover tooltips and the one-time
 * new-feature guide. On Loaded it asks the VMInGame DataContext whether to show the first-time
 * tips, and gives the view model ShowNewFeature as a callback. After a 400 ms pause it shows
 * feature guide 1 if that guide has not yet been hidden, then marks it hidden. It clears the new
 * mark on the main navigation view model and logs the opening through the onboarding tracking
 * module. The remaining handlers only collapse tips or toggle tooltip grids as buttons are clicked
 * or hovered.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.GameCast;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.View.GameCast
{
    /// <summary>
    /// InGameView.xaml 的交互逻辑
    /// </summary>
    public partial class InGameView : UserControl
    {
        public InGameView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(InGameView_Loaded);

            // Z-index 99 makes the three hover tooltips draw above sibling elements in the same
            // panel instead of being hidden behind them.
            this.gdTTDevice.SetValue(Panel.ZIndexProperty, 99);
            this.gdTTStream.SetValue(Panel.ZIndexProperty, 99);
            this.gdTTCapture.SetValue(Panel.ZIndexProperty, 99);
        }

        private async void InGameView_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMInGame;
            if (vm != null)
            {
                if (vm.CheckIfFirstTimeTrival())
                {
                    this.gdTT.Visibility = Visibility.Visible;
                    this.dpDriverTip.Visibility = Visibility.Visible;
                }

                // Lets the view model open the feature guide later through this view, which also
                // records the tracking event.
                vm.ShowNewFeatureAction = ShowNewFeature;
            }

            // The guide check runs only after this 400 ms pause, so it comes after the tips above
            // have been set.
            await Task.Delay(400);

            var module = NewFeatureIntroManager.Default;
            if (!module.GetIsFeatureGuideHidden(1))
            {
                feature1GuidePage.Show();
                // Once hidden, this guide is skipped on later loads; opening it again goes through
                // ShowNewFeature.
                module.HiddenFeatureGuide(1);
                (ViewModelLocator.MainWindowVM.ActiveVM as VMMainNavigation).IsShowGameCastNewMark = false;
            
                DataTracking_FeatureOpended();
            }
        }

        public void ShowNewFeature()
        {
            feature1GuidePage.Show();

            DataTracking_FeatureOpended();
        }

        /// <summary>
        /// Because this is async void, every failure is caught here and only logged, so a tracking
        /// problem never reaches the UI thread. A missing module is turned into an exception so it
        /// is logged by the same path. The feature is recorded before the data is serialized to
        /// file.
        /// </summary>
        private async void DataTracking_FeatureOpended()
        {
            try
            {
                IOnboardingDetectModule onboardingModule = Services.BigData.DCSService.GetDetectModule<IOnboardingDetectModule>();
                if (onboardingModule == null)
                {
                    throw new Exception("Get IOnboardingDetectModule failed");
                }

                onboardingModule.FeatureOpened("GameCastFeature");

                await onboardingModule.SerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog($"[InGameView] DataTracking_FeatureOpended failed.\r\n{e}", null, true);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.gdTT.Visibility = Visibility.Collapsed;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.gdStreamInfo.Visibility = Visibility.Collapsed;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.dpDriverTip.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Checks the container's own Visibility rather than the event arguments. The stream info
        /// tip is shown only while the container is visible and the view model reports a first-time
        /// stream.
        /// </summary>
        private void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (gdStreamInfoContainer.Visibility == Visibility.Visible)
            {
                VMInGame vm = DataContext as VMInGame;
                if (vm != null)
                {
                    if (vm.CheckIfFirstTimeStream())
                    {
                        gdStreamInfo.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Hovering the stream button also collapses the first-time tip gdTT, so it and the stream
        /// tooltip are never shown at once.
        /// </summary>
        private void ImageButton_MouseEnter(object sender, MouseEventArgs e)
        {
            this.gdTT.Visibility = Visibility.Collapsed;
            this.gdTTStream.Visibility = Visibility.Visible;
        }

        private void ImageButton_MouseLeave(object sender, MouseEventArgs e)
        {
            this.gdTTStream.Visibility = Visibility.Collapsed;
        }

        private void ImageButton_MouseEnter_1(object sender, MouseEventArgs e)
        {
            this.gdTTCapture.Visibility = Visibility.Visible;
        }

        private void ImageButton_MouseLeave_1(object sender, MouseEventArgs e)
        {
            this.gdTTCapture.Visibility = Visibility.Collapsed;
        }

        private void ImageButton_MouseEnter_2(object sender, MouseEventArgs e)
        {
            this.gdTTDevice.Visibility = Visibility.Visible;
        }

        private void ImageButton_MouseLeave_2(object sender, MouseEventArgs e)
        {
            this.gdTTDevice.Visibility = Visibility.Collapsed;
        }
    }
}
