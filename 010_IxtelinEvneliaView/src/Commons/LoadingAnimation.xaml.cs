using ElementSprite;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Commons
{
	/// <summary>
	/// LoadingAnimation.xaml 的互動邏輯
	/// </summary>
	public partial class LoadingAnimation : UserControl
	{
		public LoadingAnimation()
		{
			this.InitializeComponent();
		}

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible)
			{
				if (AnimationElement.IsLoaded && IsLoaded)
				{
					StartAnimation();
				}
			}
			else
			{
				StopAnimation();
			}

		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (IsVisible && this.AnimationElement.IsLoaded)
			{
				StartAnimation();
			}
		}

		private void AnimationElement_Loaded(object sender, RoutedEventArgs e)
		{
			if (IsVisible && IsLoaded)
			{
				StartAnimation();
			}
		}

		private async void StartAnimation()
		{
			Script script = new Script();

			// The animation will rotate the element over a 1 second period 
			// to the specified angle. The animation will then repeat.
			script.NextStage().Rotate.Set(0.0).To(360.0, 1.0).Repeat();

			// Sprite is an extension method 
			// that the library adds to all FrameworkElements
			try
			{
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
