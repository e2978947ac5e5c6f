/*
 * Runs the review panel. It switches between the write-review form and rating statistics, and
 * checks a review before handing it to VMComments. It also mirrors the view model's load and
 * no-review state onto the indicators, and loads more reviews at the scroll bottom. Error messages
 * from the Messenger go onto a stack and are shown one at a time through a storyboard. Its
 * Completed event pops the next message. Loaded registers the Messenger and PropertyChanged
 * handlers, and Unloaded removes them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Concurrent;

using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel;

using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.View.GameStore
{
	/// <summary>
	/// Interaction logic for CommentsView.xaml
	/// </summary>
	public partial class CommentsView : UserControl
	{

		#region Private members

		private Storyboard ShowMessageStoryboard { get; set; }
		/// <summary>
		/// True while the message storyboard is running, so incoming messages wait on the stack
		/// instead of cutting the current banner short.
		/// </summary>
		private bool _isDuringShowMessage;

		/// <summary>
		/// Pending messages are shown last in, first out, so the newest waiting message appears
		/// next.
		/// </summary>
		private ConcurrentStack<VMCommentMessageTypes> _messageStack = new ConcurrentStack<VMCommentMessageTypes>();

		#endregion

		#region Constructor

		public CommentsView()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Override Functions

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this.ShowMessageStoryboard = (Storyboard)this.Resources["ShowMessageStoryboard"];
			// ShowMessage uses this storyboard, and this handler drives the queue onward after
			// each banner ends.
			this.ShowMessageStoryboard.Completed += OnShowMessageStoryboardCompleted;
		}		

		#endregion

		#region Buttonclicks

		private void WriteReviewButtonClick(object sender, RoutedEventArgs e)
		{
			GoWriteReviewStatus();
		}

		private void GoWriteReviewStatus()
		{
			this.RatingForm.Visibility = Visibility.Visible;
			this.RatingStatistics.Visibility = Visibility.Collapsed;
			// The caret is moved to the end so that a draft review can be continued directly. For
			// a 10-character draft, Select(10, 0) leaves the caret after the last character with
			// nothing selected.
			this.ReviewTextBox.Focus();
			if (this.ReviewTextBox.Text != null && this.ReviewTextBox.Text.Length > 0)
			{
				this.ReviewTextBox.Select(this.ReviewTextBox.Text.Length, 0);
			}
		}

		private void CancelReviewButtonClick(object sender, RoutedEventArgs e)
		{
			// The form is hidden before the view model is checked, so the layout resets even
			// without a VMComments.
			this.RatingForm.Visibility = Visibility.Collapsed;
			this.RatingStatistics.Visibility = Visibility.Visible;

			VMComments vm = this.DataContext as VMComments;
			if (null == vm)
			{
				return;
			}

			vm.RestoreReview();
		}

		private void SubmitGameReviewButtonClick(object sender, RoutedEventArgs e)
		{
			VMComments vm = this.DataContext as VMComments;
			if (null == vm || null == vm.Review)
			{
				return;
			}

			var comment = vm.Review;

			//rating is required
			if (comment.Rating <= 0)
			{
				ShowMessage(VMCommentMessageTypes.ReviewNeedRating);
				return;
			}			
				
			if (null != comment.Content && 
				comment.Content.Length > 512)
			{
				ShowMessage(VMCommentMessageTypes.CharacterCountError);
				return;
			}

			if (vm.CanWriteReview())
			{
				vm.WriteReview();
				// The form is hidden only when the view model allows the write. Otherwise it stays
				// open with the user's text.
				this.RatingForm.Visibility = Visibility.Collapsed;
				this.RatingStatistics.Visibility = Visibility.Visible;
			}			
		}
		#endregion		

		#region Event handler
		private void OnShowMessageStoryboardCompleted(object sender, EventArgs e)
		{
			this._isDuringShowMessage = false;
			ShowStackMessage();
		}

		private void OnCommentsViewLoaded(object sender, RoutedEventArgs e)
		{
			// Registration happens on Loaded and is undone on Unloaded, so messages only arrive
			// while the view is in the visual tree.
			Messenger.Default.Register<VMCommentMessageTypes>(this, this.OnReceiveMessge);

			VMComments vm = this.DataContext as VMComments;
			if (null == vm)
			{
				return;
			}

			if (vm.DefaultStatus == VMCommentStatus.WritingReview)
			{
				GoWriteReviewStatus();
			}

			vm.PropertyChanged += vm_PropertyChanged;
			// These calls come after the PropertyChanged subscription, so any notification they
			// raise reaches vm_PropertyChanged and sets the indicators from the current state.
			vm.InvalidateProperty("LoadStatus");
			vm.InvalidateProperty("NoReview");
		}

		void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			VMComments vm = sender as VMComments;
			if (null == vm)
			{
				return;
			}

			if (e.PropertyName == "LoadStatus")
			{
				Visibility visibility = vm.LoadStatus == VMCommentLoadStatuses.Loading ? Visibility.Visible : Visibility.Collapsed;
				// Any non-null Reviews collection takes this branch, so its loading state appears
				// at the bottom. A null collection uses the main loading indicator.
				if (null != vm.Reviews && vm.Reviews.Count >= 0)
				{
					this.ReviewLoadingIndicator.Visibility = Visibility.Collapsed;
					this.BottomLoadingIndicator.Visibility = visibility;
				}
				else
				{
					this.BottomLoadingIndicator.Visibility = Visibility.Collapsed;
					this.ReviewLoadingIndicator.Visibility = visibility;
				}
			}

			if (e.PropertyName == "NoReview")
			{
				// Existing reviews hide the indicator even when NoReview is true.
				if (null != vm.Reviews && vm.Reviews.Count > 0)
				{
					this.NoReviewsIndicator.Visibility = Visibility.Collapsed;
				}
				else if (vm.NoReview)
				{
					this.NoReviewsIndicator.Visibility = Visibility.Visible;
				}
				else
				{
					this.NoReviewsIndicator.Visibility = Visibility.Collapsed;
				}
			}
		}

		private void OnReceiveMessge(VMCommentMessageTypes message)
		{
			VMCommentMessageTypes m;
			// A message equal to the one on top of the stack is dropped, so repeated failures do
			// not queue the same banner twice in a row.
			if (this._messageStack.TryPeek(out m))
			{
				if (m == message)
				{
					return;
				}
			}

			
			this._messageStack.Push(message);

			if (!this._isDuringShowMessage)
			{
				ShowStackMessage();
			}
		}

		private void ShowStackMessage()
		{
			if (this._messageStack.IsEmpty)
			{
				return;
			}

			VMCommentMessageTypes message;
			if (!this._messageStack.TryPop(out message))
			{
				return;
			}

			ShowMessage(message);
		}

		private void ShowMessage(VMCommentMessageTypes message)
		{
			string displayMessage = string.Empty;

			switch (message)
			{
				case VMCommentMessageTypes.SubmitReviewFailed:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_SubmitReviewFailed");
					}
					break;
				case VMCommentMessageTypes.MarkUsefulFailed:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_MarkUsefulFailed");
					}
					break;
				case VMCommentMessageTypes.MarkInappropriateFailed:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_MarkInappropriateFailed");
					}
					break;
				case VMCommentMessageTypes.LoadCommentFailed:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_LoadCommentFailed");
					}
					break;
				case VMCommentMessageTypes.ReviewNeedRating:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_ReviewNeedRating");						
					}
					break;
				case VMCommentMessageTypes.ReviewNeedContent:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_ReviewNeedContent");						
					}
					break;
				case VMCommentMessageTypes.TooOften:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_OperationTooOften");
					}
					break;
				case VMCommentMessageTypes.CharacterCountError:
					{
						displayMessage = UtilityHelper.GetStringResources("GameStore_CharacterCountCanNotBiggerThan512");
					}
					break;
				
			}

			this.MessageTextBlock.Text = displayMessage;
			this._isDuringShowMessage = true;
			this.ShowMessageStoryboard.Begin(this.MessageHost);
		}

		private void OnCommentsViewUnloaded(object sender, RoutedEventArgs e)
		{
			VMComments vm = this.DataContext as VMComments;
			if (null != vm)
			{
				// Any running view-model operation is cancelled, and the handler is detached so
				// the view model no longer updates this view.
				vm.CancelOperation();
				vm.PropertyChanged -= vm_PropertyChanged;
			}

			Messenger.Default.Unregister(this);

		}

		private void OnReviewsHostScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			ScrollViewer viewer = sender as ScrollViewer;
			if (null == viewer)
			{
				return;
			}

			VMComments vm = this.DataContext as VMComments;
			if (null == vm)
			{
				return;
			}

			// Loading starts only on a downward scroll that lands exactly at the bottom. With
			// ScrollableHeight 800, scrolling down to offset 800 triggers it. Scrolling up, or a
			// layout change with VerticalChange 0, does not.
			if (e.VerticalChange > 0 && e.VerticalOffset == viewer.ScrollableHeight && vm.CanLoadMoreReviews())
			{
				vm.LoadMoreReviewsAsyncNoWait();
			}
		}


	
		#endregion
	}
}
