/*
 * Dialog host control that plays the item-change sound on load, then pins its width to the width
 * it was first laid out at.
 */
using Ixtelin.Evnelia.Services.System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Commons
{
	/// <summary>
	/// DialogWindow.xaml 的互動邏輯
	/// </summary>
	public partial class DialogWindow : UserControl
	{
		public DialogWindow()
		{
			InitializeComponent();
			Loaded += DialogWindow_Loaded;
		}

		private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
		{
			PlaySoundService.PlaySoundAsync(Ixtelin.Evnelia.Model.System.SoundType.ItemChange);
			// Setting an explicit Width stops later content changes from resizing the control
			// horizontally.
			this.Width = this.ActualWidth;
		}

	}
}
