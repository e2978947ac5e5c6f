/*
 * View model for a modal dialog that presents a list of new features, one selected at a time, with
 * commands to close the dialog or jump to a feature's intro. Assigning NewFeatures selects the
 * first item or clears the selection. Each selection change then rebuilds the screenshot shown for
 * that feature. Close and NavigateToIntro each set a busy flag that disables their own command
 * while running, close the modal through MainWindowVM, then do their follow-up work. Failures in
 * either are logged and not rethrown. Close also hides the current intro through
 * NewFeatureIntroManager and starts a tracking write that it does not wait for.
 */
#region

using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

#endregion

namespace Ixtelin.Evnelia.ViewModel
{
    public class VMNewFeaturesIntro : BaseViewModel
    {
        #region 构造函数

        /// <summary>
        /// Initializes a new instance of the <see cref="VMNewFeaturesIntro"/> class.
        /// </summary>
        public VMNewFeaturesIntro()
        {
        }

        #endregion


        #region NewFeatures Property

        private System.Collections.Generic.List<NewFeature> _newFeatures;

        /// <summary>
        /// The setter raises no change notification for NewFeatures itself, so only the selection
        /// and screenshot changes below reach bindings.
        /// </summary>
        public System.Collections.Generic.List<NewFeature> NewFeatures
        {
            get { return _newFeatures; }
            set
            {
                _newFeatures = value;
                // Example: assigning a three-item list selects item 0, while an empty list or null
                // clears the selection, which in turn clears the screenshot.
                if (value != null && value.Count > 0)
                {
                    this.SelectedNewFeature = value[0];
                }
                else
                {
                    this.SelectedNewFeature = null;
                }
            }
        }

        #endregion

        #region SelectedNewFeature Property

        public const string SelectedNewFeaturePropertyName = "SelectedNewFeature";

        private NewFeature _selectedNewFeature;

        public NewFeature SelectedNewFeature
        {
            get { return _selectedNewFeature; }
            set
            {
                // This is a reference comparison, so assigning the same feature object again
                // neither raises PropertyChanged nor rebuilds its screenshot.
                if (ReferenceEquals(this._selectedNewFeature, value))
                {
                    return;
                }

                _selectedNewFeature = value;
                // The selection notification goes out before the screenshot is replaced, so
                // handlers of this event still see the previous screenshot.
                RaisePropertyChanged(SelectedNewFeaturePropertyName);

                if (value != null)
                {
                    // The screenshot comes from calling the feature each time it becomes selected;
                    // nothing is cached here per feature.
                    this.SelectedSimpleScreenshot = value.CreateSimpleScreenshotAction();
                }
                else
                {
                    this.SelectedSimpleScreenshot = null;
                }
            }
        }

        #endregion

        #region SelectedSimpleScreenshot Property

        public const string SelectedSimpleScreenshotPropertyName = "SelectedSimpleScreenshot";

        private object _selectedSimpleScreenshot;

        public object SelectedSimpleScreenshot
        {
            get { return _selectedSimpleScreenshot; }
            set
            {
                // With the field typed as object, == is a reference comparison, matching the check
                // used for SelectedNewFeature.
                if (_selectedSimpleScreenshot == value)
                {
                    return;
                }

                _selectedSimpleScreenshot = value;
                RaisePropertyChanged(SelectedSimpleScreenshotPropertyName);
            }
        }

        #endregion

        #region Close

        #region IsDuringClose Property

        public const string IsDuringClosePropertyName = "IsDuringClose";

        private bool _isDuringClose;

        /// <summary>
        /// This property is read-only and is changed only through SetIsDuringClose, which also
        /// raises its PropertyChanged.
        /// </summary>
        public bool IsDuringClose
        {
            get { return _isDuringClose; }
        }

        #endregion

        #region CloseCommand

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                // The command is created once, on first read. Before that, SetIsDuringClose has no
                // command to requery.
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(Close, CanClose);
                }

                return _closeCommand;
            }
        }


        private void Close()
        {
            try
            {
                // The flag is set first so that CanClose refuses the command while the close
                // sequence is running.
                SetIsDuringClose(true);

                // The modal closes before the intro is hidden and tracking starts, so the dialog
                // is gone even if a later step throws; such a failure is only logged.
                CloseInner();

                NewFeatureIntroManager.Default.HiddenCurrentFeatureIntro();

                // DataTracking_Close is async void and returns at its first await, so Close does
                // not wait for the file write, and the finally below can run before the write
                // ends.
                this.DataTracking_Close();
            }
            catch (Exception ex)
            {
                Services.UtilityHelper.PrintLog(string.Format("[VMNewFeaturesIntro] Close failed.\r\n{0}", ex));
            }
            finally
            {
                // This runs on success and on failure, so the command is re-enabled either way.
                SetIsDuringClose(false);
            }
        }


        private bool CanClose()
        {
            return !_isDuringClose;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The field is updated before CanExecuteChanged is raised, so the requery reads the new
        /// value.
        /// </summary>
        private void SetIsDuringClose(bool isDuring)
        {
            _isDuringClose = isDuring;

            RaiseCloseCanExecuteChanged();
            RaisePropertyChanged(IsDuringClosePropertyName);
        }

        private void RaiseCloseCanExecuteChanged()
        {
            if (_closeCommand != null)
            {
                _closeCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #endregion

        #region NavigateToIntro

        #region IsDuringNavigateToIntro Property

        public const string IsDuringNavigateToIntroPropertyName = "IsDuringNavigateToIntro";

        private bool _isDuringNavigateToIntro;

        public bool IsDuringNavigateToIntro
        {
            get { return _isDuringNavigateToIntro; }
        }

        #endregion

        #region NavigateToIntroCommand

        private RelayCommand<NewFeature> _navigateToIntroCommand;

        public ICommand NavigateToIntroCommand
        {
            get
            {
                if (_navigateToIntroCommand == null)
                {
                    _navigateToIntroCommand = new RelayCommand<NewFeature>(NavigateToIntro, CanNavigateToIntro);
                }

                return _navigateToIntroCommand;
            }
        }


        /// <summary>
        /// When reached through the command, CanNavigateToIntro has already refused a null
        /// parameter; the parameter is the feature whose intro opens.
        /// </summary>
        private void NavigateToIntro(NewFeature newFeature)
        {
            try
            {
                SetIsDuringNavigateToIntro(true);

                // The dialog is closed before navigating, so the intro opens with the modal
                // already gone.
                CloseInner();

                newFeature.NavigateToIntro();
            }
            catch (Exception ex)
            {
                Services.UtilityHelper.PrintLog(string.Format("[VMNewFeaturesIntro] NavigateToIntro failed, TitleKey={0}.\r\n{1}", newFeature.TitleKey, ex));
            }
            finally
            {
                SetIsDuringNavigateToIntro(false);
            }
        }


        private bool CanNavigateToIntro(NewFeature newFeature)
        {
            // Both a running navigation and a missing feature disable the command.
            return !_isDuringNavigateToIntro && newFeature != null;
        }

        #endregion

        #region Private Methods

        private void SetIsDuringNavigateToIntro(bool isDuring)
        {
            _isDuringNavigateToIntro = isDuring;

            RaiseNavigateToIntroCanExecuteChanged();
            RaisePropertyChanged(IsDuringNavigateToIntroPropertyName);
        }

        private void RaiseNavigateToIntroCanExecuteChanged()
        {
            if (_navigateToIntroCommand != null)
            {
                _navigateToIntroCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #endregion

        #region Bifrost

        /// <summary>
        /// 埋点统计：关闭介绍页
        /// </summary>
        private async void DataTracking_Close()
        {
            try
            {
                // A null module is turned into an exception so that the catch below logs it like
                // any other failure.
                var onboardingDetectModule = Services.BigData.DCSService.GetDetectModule<Model.BigData.Interfaces.IOnboardingDetectModule>();
                if (onboardingDetectModule == null)
                {
                    throw new Exception("Get IOnboardingDetectModule failed.");
                }

                // The close event is recorded first, then the collected data is written to file
                // asynchronously.
                onboardingDetectModule.IntroductionClosed();

                await onboardingDetectModule.SerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                // Because the method is async void, this catch is the only handler for its
                // failures, including those raised after the await.
                Ixtelin.Evnelia.Services.UtilityHelper.PrintLog(string.Format("[VMNewFeatureIntro] DataTracking_Close failed.\r\n{0}", ex));
            }
        }

        #endregion

        #region Inner Methods

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        private void CloseInner()
        {
            // Passing this instance tells MainWindowVM which modal to close; both commands rely on
            // it.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        #endregion
    }
}
