/*
 * Callers set Caption, Content, optionally ConfirmButtonContent and ShowCancelButton, subscribe to
 * Closed, then call Show. Show fills a missing caption or button text from string resources before
 * the main window displays the dialog. The confirm and cancel commands both go through Close,
 * which removes the dialog first and then raises Closed with DialogResult.Confirm or
 * DialogResult.Cancel.
 */
using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Commons
{
    /// <summary>
    /// A message over the main window with a confirm button and, when ShowCancelButton, a cancel button.
    /// Show() puts it up; Closed tells which button closed it.
    /// </summary>
    public class VMDialogWindow : BaseViewModel
    {
        #region Caption

        /// <summary>
        /// The name passed to RaisePropertyChanged; it must match the property's name for bindings
        /// to update.
        /// </summary>
        public const string CaptionPropertyName = "Caption";

        private string _caption;

        public string Caption
        {
            get { return _caption; }
            set
            {
                // PropertyChanged is raised only on a real change; string comparison here is by
                // value.
                if (_caption != value)
                {
                    _caption = value;
                    RaisePropertyChanged(CaptionPropertyName);
                }
            }
        }

        #endregion

        #region Content

        public const string ContentPropertyName = "Content";

        private string _content;

        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    RaisePropertyChanged(ContentPropertyName);
                }
            }
        }

        #endregion

        #region ConfirmButtonContent

        public const string ConfirmButtonContentPropertyName = "ConfirmButtonContent";

        private string _confirmButtonContent;

        public string ConfirmButtonContent
        {
            get { return _confirmButtonContent; }
            set
            {
                if (_confirmButtonContent != value)
                {
                    _confirmButtonContent = value;
                    RaisePropertyChanged(ConfirmButtonContentPropertyName);
                }
            }
        }

        #endregion

        #region ShowCancelButton

        public const string ShowCancelButtonPropertyName = "ShowCancelButton";

        private bool _showCancelButton;

        public bool ShowCancelButton
        {
            get { return _showCancelButton; }
            set
            {
                if (_showCancelButton != value)
                {
                    _showCancelButton = value;
                    RaisePropertyChanged(ShowCancelButtonPropertyName);
                }
            }
        }

        #endregion

        #region Commands

        private RelayCommand _confirmCommand;

        public ICommand ConfirmCommand
        {
            // Created once on first access; confirming always reports DialogResult.Confirm through
            // Close.
            get { return _confirmCommand ?? (_confirmCommand = new RelayCommand(() => Close(DialogResult.Confirm))); }
        }

        private RelayCommand _cancelCommand;

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => Close(DialogResult.Cancel))); }
        }

        #endregion

        public event EventHandler<DialogWindowClosedEventArgs> Closed;

        /// <summary>
        /// Shows the dialog over the main window, with the information caption and the OK button where none was set.
        /// </summary>
        public void Show()
        {
            // Only null is replaced: an empty string set by the caller is kept and shows as a
            // blank caption.
            if (Caption == null)
            {
                Caption = UtilityHelper.GetStringResources("InformationTitle");
            }
            if (ConfirmButtonContent == null)
            {
                ConfirmButtonContent = UtilityHelper.GetStringResources("OKTitle");
            }
            ViewModelLocator.MainWindowVM.ShowDialogWindow(this);
        }

        /// <summary>
        /// Public, so code can close the dialog with a result of its own choosing, not only through
        /// the two commands.
        /// </summary>
        public void Close(DialogResult result)
        {
            // The dialog is gone from the main window before Closed runs, so a handler may show a
            // new dialog right away.
            ViewModelLocator.MainWindowVM.CloseDialogWindow(this);

            // Read once into a local so the null check and the call see the same delegate.
            EventHandler<DialogWindowClosedEventArgs> handler = Closed;
            if (handler != null)
            {
                handler(this, new DialogWindowClosedEventArgs(result));
            }
        }
    }
}
