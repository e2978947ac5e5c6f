/*
 * Presents an available update in a modal dialog with two choices. Show takes the first update
 * item, copies its title, notes and size into bindable properties, and opens the dialog on the
 * main window. The update command shuts down the embedded Chromium runtime, starts the update and
 * closes the dialog. The later command only closes the dialog, using a busy flag to disable itself
 * while closing.
 */
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.UpdateClient;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
	public class VMNewUpdateTip : BaseViewModel
	{
		public const string UpdateReleaseTitlePropertyName = "UpdateReleaseTitle";

		private string _updateReleaseTitle = string.Empty;

		public const string UpdateReleaseNotePropertyName = "UpdateReleaseNote";

		private string _updateReleaseNote = string.Empty;

		public const string FileSizePropertyName = "FileSize";

		private long _fileSize;

		private RelayCommand _excuteUpdateCommand;

		public const string IsDuringUpdateLaterPropertyName = "IsDuringUpdateLater";

		private bool _isDuringUpdateLater;

		private RelayCommand _updateLaterCommand;

		public string UpdateReleaseTitle
		{
			get
			{
				return this._updateReleaseTitle;
			}
			set
			{
				if (this._updateReleaseTitle != value)
				{
					this._updateReleaseTitle = value;
					base.RaisePropertyChanged("UpdateReleaseTitle");
				}
			}
		}

		public string UpdateReleaseNote
		{
			get
			{
				return this._updateReleaseNote;
			}
			set
			{
				if (this._updateReleaseNote != value)
				{
					this._updateReleaseNote = value;
					base.RaisePropertyChanged("UpdateReleaseNote");
				}
			}
		}

		public long FileSize
		{
			get
			{
				return this._fileSize;
			}
			private set
			{
				if (this._fileSize == value)
				{
					return;
				}
				this._fileSize = value;
				base.RaisePropertyChanged("FileSize");
			}
		}

		public ICommand ExcuteUpdateCommand
		{
			get
			{
				// Created on first access and reused afterwards.
				return this._excuteUpdateCommand ?? (this._excuteUpdateCommand = new RelayCommand(delegate
				{
					try
					{
						// Shutdown failures are swallowed so the update still starts.
						Chromium.ShutdownCef();
					}
					catch
					{
					}
					Singleton<IxtelinUpdateService>.Instance.Update();
					ViewModelLocator.MainWindowVM.CloseModalWindow(this);
				}));
			}
		}

		/// <summary>
		/// Read-only; it changes only through SetIsDuringUpdateLater.
		/// </summary>
		public bool IsDuringUpdateLater
		{
			get
			{
				return this._isDuringUpdateLater;
			}
		}

		public ICommand UpdateLaterCommand
		{
			get
			{
				return this._updateLaterCommand;
			}
		}

		public VMNewUpdateTip()
		{
			this._updateLaterCommand = new RelayCommand(new Action(this.UpdateLater), new Func<bool>(this.CanUpdateLater));
		}

		/// <summary>
		/// The busy flag is true only while the dialog closes. The finally block always clears it,
		/// so the command is re-enabled even when closing throws and the error is logged.
		/// </summary>
		private void UpdateLater()
		{
			try
			{
				this.SetIsDuringUpdateLater(true);
				ViewModelLocator.MainWindowVM.CloseModalWindow(this);
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMNewUpdateTip] UpdateLater failed.\r\n{0}", ex), null, true);
			}
			finally
			{
				this.SetIsDuringUpdateLater(false);
			}
		}

		private bool CanUpdateLater()
		{
			return !this._isDuringUpdateLater;
		}

		/// <summary>
		/// Raises CanExecuteChanged so bound buttons re-query CanUpdateLater, then notifies the
		/// property.
		/// </summary>
		private void SetIsDuringUpdateLater(bool isDuring)
		{
			this._isDuringUpdateLater = isDuring;
			this.RaiseUpdateLaterCanExecuteChanged();
			base.RaisePropertyChanged("IsDuringUpdateLater");
		}

		private void RaiseUpdateLaterCanExecuteChanged()
		{
			if (this._updateLaterCommand != null)
			{
				this._updateLaterCommand.RaiseCanExecuteChanged();
			}
		}

		public void Show(IEnumerable<RzUpdateItem> updateList)
		{
			// Only the first item is shown. An empty sequence throws IndexOutOfRangeException
			// here.
			RzUpdateItem rzUpdateItem = updateList.ToArray<RzUpdateItem>()[0];
			this.UpdateReleaseTitle = rzUpdateItem.description;
			this.UpdateReleaseNote = rzUpdateItem.releaseNotes;
			this.FileSize = (long)rzUpdateItem.fileSize;
			ViewModelLocator.MainWindowVM.ShowModalWindow(this, true, null);
		}
	}
}
