/*
 * Spins AnimationElement through endless 0-to-360 rotations while the control is visible and both
 * it and the element are loaded, and stops the spin when the control is hidden. Each of the three
 * handlers checks the conditions that the other events supply, so the start fires from whichever
 * event completes them last.
 */
using ElementSprite;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Ixtelin.CloudDrive.ToolKit
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                if (AnimationElement.IsLoaded && this.IsLoaded)
                {
                    StartAnimation();
                }
            }
            else
            {
                // Runs on every hide, whether or not a spin was started, and its errors are
                // ignored.
                StopAnimation();
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible && AnimationElement.IsLoaded)
            {
                StartAnimation();
            }
        }

        private void AnimationElement_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible && this.IsLoaded)
            {
                StartAnimation();
            }
        }

        private async void StartAnimation()
        {
            var script = new Script();
            script.NextStage().Rotate.Set(0).To(360, 1).Repeat();

            try
            {
                // Awaited so that a failure from the sprite run lands in the empty catch rather
                // than escaping this async void method.
                await AnimationElement.Sprite().ExecuteAsync(script);
            }
            catch
            {
            }
        }
        private void StopAnimation()
        {
            try
            {
                AnimationElement.Sprite().Stop();
            }
            catch
            {
            }
        }
    }
}
