/*
 * Lists screenshots and shows a placeholder panel whenever the list is empty. On load it finds the
 * list's scroll viewer, takes the view model from the DataContext and asks it to load screenshots.
 * It then subscribes to item changes to keep the placeholder in sync. Unloading calls the view
 * model's Cleanup.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit.Behaviors;
using Ixtelin.Evnelia.ViewModel.Community;

namespace Ixtelin.Evnelia.View.Community
{
	/// <summary>
	/// Interaction logic for ScreenshotView.xaml
	/// </summary>
	public partial class ScreenshotView : UserControl
	{
		/// <summary>
		/// Set in the Loaded handler and used by the Unloaded handler.
		/// </summary>
		VMScreenshot _vm;
		ScrollViewer _scrollViewer;

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="ScreenshotView"/> class.
		/// </summary>
		public ScreenshotView()
		{
			InitializeComponent();

			Loaded += this.ScreenshotView_Loaded;
			Unloaded += this.ScreenshotView_Unloaded;
		}

		/// <summary>
		/// Events the of share list box.
		/// </summary>
		private void EventsOfScreenshot_ListBox()
		{
			((INotifyCollectionChanged)screenshot_ListBox.Items).CollectionChanged -= this.OnScreenshotItemsChanged;
			((INotifyCollectionChanged)screenshot_ListBox.Items).CollectionChanged += this.OnScreenshotItemsChanged;
		}

		private void OnScreenshotItemsChanged(object cs, NotifyCollectionChangedEventArgs ce)
		{
			this.Update_NoScreenshot();
		}

		#region Event handler
		private void ScreenshotView_Unloaded(object sender, RoutedEventArgs e)
		{
			_vm.Cleanup();
		}

		private void ScreenshotView_Loaded(object sender, RoutedEventArgs e)
		{
			_scrollViewer = UtilityHelper.FindFirstVisualChild<ScrollViewer>(this.screenshot_ListBox);
			_vm = DataContext as VMScreenshot;
			_vm.InitScreenshots();
			this.EventsOfScreenshot_ListBox();

			// Item changes only update the placeholder after the subscription exists; this one-off
			// call sets it from whatever the list holds 500 ms after load.
			DelayOperation.CreateDelayer(this.Update_NoScreenshot, 500).Begin();
		}

		private void Update_NoScreenshot()
		{
			NoScreenshotPanel.Visibility = screenshot_ListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
		}

		private void ScreeshotsFilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// If a filter change leaves nothing selected, the first entry is selected again.
			if (Filter_ComboBox.SelectedIndex == -1 && Filter_ComboBox.HasItems)
				Filter_ComboBox.SelectedIndex = 0;

			// Each filter change returns the list to its top.
			if (this._scrollViewer != null)
				this._scrollViewer.ScrollToHome();
		}
		#endregion

		#endregion
	}
}
