/*
 * Collects a feedback report in bindable properties and sends it with the program's log file
 * attached. Title, Description and IsSubmitting each re-query SubmitCommand when they change, so
 * the command is enabled only while both texts are non-blank and no submission is running. Submit
 * starts the upload through MainStorage and passes SubmitCompleted as its callback. That callback
 * moves to the UI thread, clears the busy flag, empties the form after a success and shows the
 * shared dialog with the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Storage;
using Ixtelin.Storage.Feedback;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    /// <summary>
    /// The feedback page: the user's report (category, title, description) goes with the program's log to the
    /// feedback service (MainStorage.SubmitFeedbackReport), and a dialog tells whether it was sent.
    /// </summary>
    public class VMSubmitFeedback : BaseViewModel
    {
        public VMSubmitFeedback()
        {
            // Categories lists every FeedbackCategory value in declaration order; the first is
            // preselected through the field, so no change is raised during construction.
            Categories = Enum.GetValues(typeof(FeedbackCategory)).Cast<FeedbackCategory>().ToList();
            _category = Categories.FirstOrDefault();
        }

        public IList<FeedbackCategory> Categories { get; private set; }

        #region Category

        public const string CategoryPropertyName = "Category";

        private FeedbackCategory _category;

        public FeedbackCategory Category
        {
            get { return _category; }
            set
            {
                if (_category != value)
                {
                    _category = value;
                    RaisePropertyChanged(CategoryPropertyName);
                }
            }
        }

        #endregion

        #region Title

        public const string TitlePropertyName = "Title";

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(TitlePropertyName);
                    // Re-query the command on every edit so the Submit button follows the
                    // blank-text rule in CanSubmit.
                    RaiseCanSubmit();
                }
            }
        }

        #endregion

        #region Description

        public const string DescriptionPropertyName = "Description";

        private string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(DescriptionPropertyName);
                    RaiseCanSubmit();
                }
            }
        }

        #endregion

        #region IsSubmitting

        public const string IsSubmittingPropertyName = "IsSubmitting";

        private bool _isSubmitting;

        public bool IsSubmitting
        {
            get { return _isSubmitting; }
            private set
            {
                if (_isSubmitting != value)
                {
                    _isSubmitting = value;
                    RaisePropertyChanged(IsSubmittingPropertyName);
                    // Going busy disables the command; clearing the flag in SubmitCompleted
                    // enables it again if both texts are still filled.
                    RaiseCanSubmit();
                }
            }
        }

        #endregion

        #region SubmitCommand

        private RelayCommand _submitCommand;

        public ICommand SubmitCommand
        {
            get { return _submitCommand ?? (_submitCommand = new RelayCommand(Submit, CanSubmit)); }
        }

        private bool CanSubmit()
        {
            // Example: Title "   " with any Description gives false, because whitespace-only text
            // counts as blank.
            return !IsSubmitting && !string.IsNullOrWhiteSpace(Title) && !string.IsNullOrWhiteSpace(Description);
        }

        private void Submit()
        {
            // Checked again here because Execute can be called without going through the button's
            // CanExecute state.
            if (!CanSubmit())
            {
                return;
            }
            IsSubmitting = true;

            // The log is attached only if the file exists; otherwise an empty array is sent.
            var supplementalFiles = new List<string>();
            if (File.Exists(ConstantResource.LoggingFilePath))
            {
                supplementalFiles.Add(ConstantResource.LoggingFilePath);
            }

            // The entry assembly's version goes with the report, and the outcome comes to
            // SubmitCompleted rather than as a return value.
            MainStorage.Instance.SubmitFeedbackReport(FeedbackProduct.Emily, Category, Title, Description, true,
                Assembly.GetEntryAssembly().GetName().Version.ToString(), supplementalFiles.ToArray(), null, SubmitCompleted);
        }

        private void SubmitCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Counts as failed on an error, a cancel, a null result or the result text "Submit
            // Failed"; any other result counts as success.
            bool failed = e.Error != null || e.Cancelled || e.Result == null || e.Result.ToString() == "Submit Failed";
            // The callback may run off the UI thread, so property changes and the dialog go
            // through the dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                IsSubmitting = false;
                if (!failed)
                {
                    // The form is emptied only after a success, so a failed report can be sent
                    // again without retyping.
                    Title = string.Empty;
                    Description = string.Empty;
                }

                // DialogWindowVM is shared, so its caption and content are overwritten before each
                // Show.
                VMDialogWindow dialogVM = ViewModelLocator.DialogWindowVM;
                dialogVM.Caption = UtilityHelper.GetStringResources("InformationTitle");
                dialogVM.Content = UtilityHelper.GetStringResources(failed ? "FeedbackSubmitFailed" : "FeedbackubmitSucceed");
                dialogVM.Show();
            });
        }

        private void RaiseCanSubmit()
        {
            // Before the view has first read SubmitCommand there is no command to notify.
            if (_submitCommand != null)
            {
                _submitCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
    }
}
