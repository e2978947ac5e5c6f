/*
 * Backs a modal dialog where the user names a VR device and adds a comment to send as feedback.
 * Editing either field re-evaluates whether Submit may run. Submit sets a submitting status, posts
 * through a VR service client, closes the dialog and shows a success tip, and returns to the
 * normal status whatever the outcome. Cancel marks the dialog cancelled and closes it, so a post
 * that fails afterwards shows no failure tip.
 */
using Ixtelin.VR;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel.Commons;

namespace Ixtelin.Evnelia.ViewModel.VR
{
	public class VMDeviceFeedback : BaseViewModel
	{
		/// <summary>
		/// Set by Cancel and never cleared; it suppresses the failure tip.
		/// </summary>
		private bool _isCancelled = false;

		public VMDeviceFeedback()
		{
			Status = VMDeviceFeedbackStatuses.Normal;

			_submitCommand = new RelayCommand(Submit, CanSubmit);
			_cancelCommand = new RelayCommand(Cancel, CanCancel);
		}

		public string DeviceName
		{
			get
			{
				return _deviceName;
			}
			set
			{
				if (_deviceName == value)
				{
					return;
				}
				_deviceName = value;
				RaisePropertyChanged(DeviceNamePropertyName);
				// Length limits depend on both fields, so every edit refreshes the command's
				// enabled state.
				RaiseCanSubmit();
			}
		}
		public const string DeviceNamePropertyName = "DeviceName";
		private string _deviceName;

		public string DeviceComment
		{
			get
			{
				return _deviceComment;
			}
			set
			{
				if (_deviceComment == value)
				{
					return;
				}
				_deviceComment = value;
				RaisePropertyChanged(DeviceCommentPropertyName);
				RaiseCanSubmit();
			}
		}
		public const string DeviceCommentPropertyName = "DeviceComment";
		private string _deviceComment;

		public VMDeviceFeedbackStatuses Status
		{
			get
			{
				return _status;
			}
			set
			{
				if (_status == value)
				{
					return;
				}
				_status = value;
				RaisePropertyChanged(StatusPropertyName);
			}
		}
		public const string StatusPropertyName = "Status";
		private VMDeviceFeedbackStatuses _status;

		private RelayCommand _submitCommand;
		public ICommand SubmitCommand
		{
			get { return _submitCommand; }
		}

		private async void Submit()
		{
			// Checked again because the command's enabled state may be stale when Submit runs.
			if (!CanSubmit())
			{
				return;
			}

			// Leaving the Normal status makes CanSubmit false, so the button is disabled and no
			// second post starts while this one is pending.
			Status = VMDeviceFeedbackStatuses.Submiting;
			RaiseCanSubmit();
			try
			{
				using (var client = VRService.Default.GetClient())
				{
					// The name is trimmed and the second argument is always empty; the comment is
					// passed as typed and may be null.
					await client.PostDeviceFeedbackAsync((_deviceName ?? string.Empty).Trim(), string.Empty, _deviceComment);
				}
				CloseDialog(true);
				ShowTipDialog("FeedbackubmitSucceed");
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VR] [DeviceFeedback] PostDeviceFeedbackAsync failed.\r\n{0}", ex), null, true);
				// After a cancel the dialog is already closed, so only the log records the
				// failure.
				if (!_isCancelled)
				{
					ShowTipDialog("FeedbackSubmitFailed");
				}
			}
			finally
			{
				// Runs after success too, though by then the dialog has been closed.
				Status = VMDeviceFeedbackStatuses.Normal;
				RaiseCanSubmit();
			}
		}

		private bool CanSubmit()
		{
			// Rules: status Normal, a name that is not blank and at most 150 characters counted
			// before trimming, and a comment that is null or at most 512 characters.
			if (_status != VMDeviceFeedbackStatuses.Normal)
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(_deviceName))
			{
				return false;
			}

			if (_deviceName.Length > 150)
			{
				return false;
			}

			if (_deviceComment != null && _deviceComment.Length > 512)
			{
				return false;
			}

			return true;
		}

		private void RaiseCanSubmit()
		{
			_submitCommand.RaiseCanExecuteChanged();
		}

		private RelayCommand _cancelCommand;
		public ICommand CancelCommand
		{
			get { return _cancelCommand; }
		}

		private void Cancel()
		{
			_isCancelled = true;
			CloseDialog(false);
		}

		private bool CanCancel()
		{
			return true;
		}

		/// <summary>
		/// Success and Cancel both close through the main window's modal host.
		/// </summary>
		private void CloseDialog(bool submited)
		{
			ViewModelLocator.MainWindowVM.CloseModalWindow(this);
		}

		/// <summary>
		/// Caption and content are looked up from string resources by key and placed on the dialog
		/// view model from ViewModelLocator before it is shown.
		/// </summary>
		public void ShowTipDialog(string contetKey)
		{
			var dialog = ViewModelLocator.DialogWindowVM;
			dialog.Caption = UtilityHelper.GetStringResources("InformationTitle");
			dialog.Content = UtilityHelper.GetStringResources(contetKey);
			dialog.Show();
		}
	}
}
