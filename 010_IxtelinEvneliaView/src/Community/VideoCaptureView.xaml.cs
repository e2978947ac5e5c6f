/*
 * Code-behind for a view that lists recent videos from a VMVideoCapture data context and shows a
 * placeholder panel when the list is empty. On Loaded it caches the list's scroll viewer, reads
 * the game box view model from the data repository, asks the view model to load recent videos,
 * schedules a first empty-state check after a delay and subscribes to item changes so the check
 * reruns. Unloaded hands cleanup to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.ViewModel.Games;

namespace Ixtelin.Evnelia.View.Community
{
    /// <summary>
    /// VideoCaptureView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoCaptureView : UserControl
    {
        #region Constructors
        public VideoCaptureView()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(VideoCaptureView_Loaded);
            this.Unloaded += new RoutedEventHandler(VideoCaptureView_Unloaded);
        }
        #endregion

        private VMVideoCapture _vm;
        private VMGameBox _gameBoxVM;

        private void VideoCaptureView_Unloaded(object sender, RoutedEventArgs e)
        {
            // _vm is assigned in the Loaded handler, so this relies on Loaded having run with a
            // VMVideoCapture data context.
            _vm.Cleanup();
        }

        private void VideoCaptureView_Loaded(object sender, RoutedEventArgs e)
        {
            _scrollViewer = UtilityHelper.FindFirstVisualChild<ScrollViewer>(Videos_ListBox);

            _gameBoxVM = DataRepository.Default["GameBoxVM"] as VMGameBox;

            _vm = this.DataContext as VMVideoCapture;
            _vm.InitRecentVideos();


            // Only the first check is deferred; later ones come from the collection-change
            // subscription.
            Toolkit.Behaviors.DelayOperation.CreateDelayer(Update_NoScreenshot, delay: 500).Begin();

            EventsOfVideos_ListBox();
        }

        /// <summary>
        /// Removing before adding keeps a single subscription when the view is unloaded and loaded
        /// again.
        /// </summary>
        private void EventsOfVideos_ListBox()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)Videos_ListBox.Items).CollectionChanged -= Videos_ListBox_Items_CollectionChanged;
            ((System.Collections.Specialized.INotifyCollectionChanged)Videos_ListBox.Items).CollectionChanged += Videos_ListBox_Items_CollectionChanged;
        }

        private void Videos_ListBox_Items_CollectionChanged(object cs, System.Collections.Specialized.NotifyCollectionChangedEventArgs ce)
        {
            Update_NoScreenshot();
        }

        private void Update_NoScreenshot()
        {
            // The filter box is Hidden rather than Collapsed, so it keeps its layout space while
            // the placeholder shows.
            NoScreenshotPanel.Visibility = Videos_ListBox.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

            if (NoScreenshotPanel.Visibility == Visibility.Visible)
            {
                Filter_ComboBox.Visibility = Visibility.Hidden;
            }
            else
            {
                Filter_ComboBox.Visibility = Visibility.Visible;
            }
        }

        private void VideoFilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection falls back to the first filter; this assignment raises
            // SelectionChanged again, which then scrolls the list to the top.
            if (Filter_ComboBox.SelectedIndex == -1 && Filter_ComboBox.HasItems)
            {
                Filter_ComboBox.SelectedIndex = 0;
            }

            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollToHome();
            }
        }


        private ScrollViewer _scrollViewer;
    }
}
