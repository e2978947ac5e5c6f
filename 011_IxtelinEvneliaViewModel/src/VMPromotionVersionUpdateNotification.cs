/*
 * View model for a modal that offers an update, binding a title and release note and exposing two
 * commands. One command opens DownloadPageUrl and closes the modal, and the other just closes it.
 * DownloadPageUrl must be set before the update command runs. The title and note start as empty
 * strings and notify bindings only when their value actually changes.
 */
#region

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

#endregion

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// Promotion Version UpdateNotification
    /// </summary>
    public class VMPromotionVersionUpdateNotification : BaseViewModel
    {
        /// <summary>
        /// Update Release Title Binding
        /// </summary>
        public string UpdateReleaseTitle
        {
            get { return _updateReleaseTitle; }
            set
            {
                // String inequality compares values, so assigning an equal string raises no
                // notification.
                if (this._updateReleaseTitle != value)
                {
                    this._updateReleaseTitle = value;
                    this.RaisePropertyChanged(UpdateReleaseTitlePropertyName);
                }
            }
        }

        private string _updateReleaseTitle = string.Empty;

        public const string UpdateReleaseTitlePropertyName = "UpdateReleaseTitle";

        /// <summary>
        /// Update Release Note Bingding
        /// </summary>
        public string UpdateReleaseNote
        {
            get { return _updateReleaseNote; }
            set
            {
                if (this._updateReleaseNote != value)
                {
                    this._updateReleaseNote = value;
                    this.RaisePropertyChanged(UpdateReleaseNotePropertyName);
                }
            }
        }

        private string _updateReleaseNote = string.Empty;
        public const string UpdateReleaseNotePropertyName = "UpdateReleaseNote";

        /// <summary>
        /// Download page
        /// </summary>
        public string DownloadPageUrl { get; set; }


        private RelayCommand _excuteUpdateCommand;

        /// <summary>
        /// Update version
        /// </summary>
        public ICommand ExcuteUpdateCommand
        {
            get
            {
                // The command is built once on first read and then reused; it has no can-execute
                // condition, so it stays enabled.
                return _excuteUpdateCommand ?? (_excuteUpdateCommand = new RelayCommand(
                    () =>
                    {
                        try
                        {
                            // If starting the process throws, for example when DownloadPageUrl is
                            // null or empty, the message is shown and the return leaves the modal
                            // open.
                            Process.Start(this.DownloadPageUrl);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }

                        ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                    }));
            }
        }

        private RelayCommand _updateLaterCommand;

        /// <summary>
        /// Update version later
        /// </summary>
        public ICommand UpdateLaterCommand
        {
            get
            {
                return _updateLaterCommand ?? (_updateLaterCommand = new RelayCommand(
                    () =>
                    {
                        // Closes the modal without opening anything and without recording the
                        // choice.
                        ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                    }
                    ));
            }
        }
    }
}
