/*
 * Shows a game's details by turning its HTML description and system requirements into rich text
 * documents. The documents are refreshed on navigation, on load and on a messenger token. While
 * the page is loaded, it watches a shared process-message token. It keeps a bottom busy indicator
 * visible for at least one second and shows a dialog for any message text. Scrolling to the bottom
 * asks the comments view model for more reviews, and unloading stops watching and cleans up the
 * view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit.HtmlConverter;
using Ixtelin.Evnelia.View.GameStore.Controls;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.View.GameStore
{
	/// <summary>
	/// Interaction logic for GameDetailView.xaml
	/// </summary>
	public partial class GameDetailView : GameStoreView
	{
		/// <summary>
		/// Minimum time the busy indicator stays up: if work ends 0.3 s after the indicator
		/// appeared, hiding waits another 0.7 s.
		/// </summary>
		private static readonly TimeSpan MinProcessingTime = TimeSpan.FromSeconds(1);
		private const string ProcessMessageToken = "VMCommentsAndVMGameDetailProcessMessageToken";//处理消息逻辑的标识符

		/// <summary>
		/// DateTime.MinValue means no indicator start time is recorded.
		/// </summary>
		private DateTime _processingStartTime = DateTime.MinValue;

		public GameDetailView()
		{
			this.InitializeComponent();

			// Any message sent with this token reloads the description and requirements.
			Messenger.Default.Register<object>(this, "DetailLoadCompletedMessageToken", vm_DetailInfoLoadCompleted);
		}

		/// <summary>
		/// As a preview (tunnelling) event, marking later clicks handled stops them before they
		/// reach the reviews content.
		/// </summary>
		private void OnReviewsHostPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//防止双击报错
			if (e.ClickCount > 1)
				e.Handled = true;
		}
		
		public override async void OnNavigatedTo(FrameworkElement oldView)
		{
			this.DescriptionExpander.IsExpanded = false;

			// The refresh is awaited so that scrolling back to the start happens after the new
			// documents are in place.
			await RefreshGameDetailInfo();

			this.gameVideosAndScreenshots.ScrollToLeftEnd();
			this.MainScrollViewer.ScrollToTop();
		}

		private async void OnGameDetailViewLoaded(object sender, RoutedEventArgs e)
		{
			// Watching starts before the first indicator refresh, so work already under way shows
			// at once.
			ProcessMessageManager.Default.Watch(ProcessMessageToken, OnReceiveProcessMessage);
			this.RefreshProcessIndicator();

			await RefreshGameDetailInfo();
		}

		private async void OnGameDetailViewUnloaded(object sender, RoutedEventArgs e)
		{
			ProcessMessageManager.Default.Unwatch(ProcessMessageToken);

			VMGameDetail vm = this.DataContext as VMGameDetail;
			if (vm != null)
			{
				vm.Cleanup();
			}
		}

		private async void vm_DetailInfoLoadCompleted(object msg)
		{
			await RefreshGameDetailInfo();
		}

		/// <summary>
		/// Both sections start collapsed, so a missing view model, game or source game, blank text
		/// or a failed conversion hides that section, even though an older document may stay in its
		/// box.
		/// </summary>
		private async Task RefreshGameDetailInfo()
		{
			VMGameDetail vm = this.DataContext as VMGameDetail;
			Visibility aboutVisibility = System.Windows.Visibility.Collapsed;
			Visibility requirementsVisibility = System.Windows.Visibility.Collapsed;
			if (vm != null && vm.Game != null && vm.Game.SourceGame != null)
			{
				string description = vm.Game.SourceGame.Description;
				string sysRequirement = vm.Game.SourceGame.SystemRequirement;
				FlowDocument flowDocument;
				if (!string.IsNullOrWhiteSpace(description))
				{
					flowDocument = await HtmlToXamlConverter.ConvertHtmlToDocument(description);
					if (flowDocument != null)
					{
						this.AboutTheGameRichTextBox.Document = flowDocument;
						aboutVisibility = Visibility.Visible;
					}
				}

				if (!string.IsNullOrWhiteSpace(sysRequirement))
				{
					flowDocument = await HtmlToXamlConverter.ConvertHtmlToDocument(sysRequirement);
					if (flowDocument != null)
					{
						this.SystemRequirementsRichTextBox.Document = flowDocument;
						requirementsVisibility = Visibility.Visible;
					}
				}
			}

			this.AboutTheGameRichTextBox.Visibility = aboutVisibility;
			// Visibility is applied to the whole requirements host, not just its rich text box.
			this.MinimumRequirementsHost.Visibility = requirementsVisibility;
		}

		private void OnReceiveProcessMessage(ProcessMessage processMsg)
		{
			if (processMsg == null)
				return;

			// The indicator is refreshed for every message, whether or not it carries text.
			RefreshProcessIndicator();

			if (!string.IsNullOrWhiteSpace(processMsg.Message))
			{
				VMDialogWindow dialogWindow = ViewModelLocator.DialogWindowVM;

				dialogWindow.Caption = UtilityHelper.GetStringResources("InformationTitle");
				dialogWindow.Content = processMsg.Message;
				dialogWindow.Show();
			}
		}

		private async void RefreshProcessIndicator()
		{
			//设置底部刷新指示器
			bool isBusy = ProcessMessageManager.Default.IsProcessing(ProcessMessageToken);

			if (isBusy && this.BottomLoadingIndicator.Visibility != System.Windows.Visibility.Visible)
			{
				// The start time is recorded only when none is set, and is cleared only when the
				// indicator is finally hidden.
				if (this._processingStartTime == DateTime.MinValue)
					this._processingStartTime = DateTime.Now;

				this.BottomLoadingIndicator.Visibility = System.Windows.Visibility.Visible;
				this.BottomLoadingIndicator.IsIndeterminate = true;
			}
			else if (!isBusy && this.BottomLoadingIndicator.Visibility == System.Windows.Visibility.Visible)
			{
				TimeSpan duration = DateTime.Now - this._processingStartTime;
				if (duration < MinProcessingTime)
				{
					// 消息处理完毕距离提示开始处理的时间没有达到指定最小值时，等待时间差后再移除
					await Task.Delay(MinProcessingTime - duration);
					// After the delay the state is checked again; if work has resumed, neither
					// branch runs and the indicator stays visible.
					this.RefreshProcessIndicator();
				}
				else
				{
					this._processingStartTime = DateTime.MinValue;

					this.BottomLoadingIndicator.Visibility = System.Windows.Visibility.Hidden;
					this.BottomLoadingIndicator.IsIndeterminate = false;
				}
			}
		}

		private void DescriptionAndCommentsScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			VMGameDetail vm = this.DataContext as VMGameDetail;
			// No more reviews are requested while a load is already running, which avoids
			// duplicate requests.
			if (vm == null || vm.CommentsViewModel == null || vm.CommentsViewModel.LoadStatus == VMCommentLoadStatuses.Loading)
				return;

			ScrollViewer scrollViewer = sender as ScrollViewer;
			if (scrollViewer == null)
				return;

			// More reviews load only when scrolling downward has reached the bottom and the
			// comments view model reports more reviews to load.
			if (e.VerticalOffset >= scrollViewer.ScrollableHeight && e.VerticalChange > 0 && vm.CommentsViewModel.CanLoadMoreReviews())
				vm.CommentsViewModel.LoadMoreReviewsAsyncNoWait();
		}
	}
}
