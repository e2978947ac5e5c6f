/*
 * Backs a modal dialog for choosing the image used for either the BRB slot or the watermark, as
 * picked by EditImageType. ImagePath holds the candidate path. Restore puts back the default path
 * from FPSConfigManager. Save copies the path into the matching property of the Parent VMStream,
 * and both Save and Cancel close the dialog through the main window view model. For EditImageType
 * values other than BRB and WaterMark, Restore and Save are unavailable.
 */
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{

    public class VMEditImage : BaseViewModel
    {
        private EditImageTypes editImageType;
        public EditImageTypes EditImageType
        {
            get 
            { 
                return editImageType; 
            }
            set
            { 
                if (editImageType != value)
                {
                    editImageType = value;

                    RaisePropertyChanged(() => this.EditImageType);
                }
            }
        }

        private string imagePath;
        public string ImagePath
        {
            get 
            { 
                return imagePath; 
            }
            set
            {
                if (imagePath != value)
                {
                    imagePath = value;
                    RaisePropertyChanged(() => this.ImagePath);
                }
            }
        }

        /// <summary>
        /// This is the VMStream that receives the saved path. Save's CanExecute reads it directly,
        /// so it must be assigned before the view queries that command.
        /// </summary>
        public VMStream Parent { get; set; }

        private RelayCommand _cancelEditImageCommand;
        public ICommand CancelEditImageCommand
        {
            get
            {
                if (_cancelEditImageCommand == null)
                {
                    _cancelEditImageCommand = new RelayCommand(
                        () =>
                        {
                            // Closes without writing anything back, so Parent keeps its previous
                            // path.
                            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                        });
                }

                return _cancelEditImageCommand;
            }
        }

        private RelayCommand _restoreImageCommand;
        public ICommand RestoreImageCommand
        {
            get
            {
                if (_restoreImageCommand == null)
                {
                    _restoreImageCommand = new RelayCommand(
                        () =>
                        {
                            // Only ImagePath changes here; nothing reaches Parent until Save runs.
                            switch (EditImageType)
                            {
                                case EditImageTypes.BRB:
                                    ImagePath = FPSConfigManager.DefaultBRBPath;
                                    break;
                                case EditImageTypes.WaterMark:
                                    ImagePath = FPSConfigManager.DefaultWatermarkPath;
                                    break;
                            }
                        },
                        () =>
                        {
                            // Enabled only when the current path differs from that slot's default.
                            // For example, a BRB dialog already showing DefaultBRBPath has nothing
                            // to restore.
                            bool isCanReset = false;
                            switch (EditImageType)
                            {
                                case EditImageTypes.BRB:
                                    isCanReset = ImagePath != FPSConfigManager.DefaultBRBPath;
                                    break;
                                case EditImageTypes.WaterMark:
                                    isCanReset = ImagePath != FPSConfigManager.DefaultWatermarkPath;
                                    break;
                            }
                            return isCanReset;
                        });
                }

                return _restoreImageCommand;
            }
        }

        private RelayCommand _saveImageCommand;
        public ICommand SaveImageCommand
        {
            get
            {
                if (_saveImageCommand == null)
                {
                    _saveImageCommand = new RelayCommand(
                        () =>
                        {
                            // With Parent null the chosen path is dropped, but the dialog still
                            // closes.
                            if (Parent != null)
                            {
                                switch (EditImageType)
                                {
                                    case EditImageTypes.BRB:
                                        // Writes the imagePath field, which holds the same value
                                        // as ImagePath.
                                        Parent.BrbPath = imagePath;
                                        break;
                                    case EditImageTypes.WaterMark:
                                        Parent.WaterMarkPath = imagePath;
                                        break;
                                }
                            }

                            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                        },
                        () =>
                        {
                            // Save stays disabled until the chosen path differs from the one
                            // Parent already holds for this slot, so an unchanged image cannot be
                            // saved again.
                            bool isCanSave = false;
                            switch (EditImageType)
                            {
                                case EditImageTypes.BRB:
                                    isCanSave = ImagePath != Parent.BrbPath;
                                    break;
                                case EditImageTypes.WaterMark:
                                    isCanSave = ImagePath != Parent.WaterMarkPath;
                                    break;
                            }
                            return isCanSave;
                        });
                }

                return _saveImageCommand;
            }
        }
    }
}
