using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// Shows the screenshots one by one over the main window (PictureViewerView), from the one the user opened;
    /// deletes or shares the one shown.
    /// </summary>
    public class VMPictureViewer : BaseViewModel
    {
        private MediaFileInfo _selectedImage;

        public MediaFileInfo SelectedImage
        {
            get { return _selectedImage; }
            set { Set(() => SelectedImage, ref _selectedImage, value); }
        }

        private ObservableCollection<MediaFileInfo> _recentScreenshots;

        public ObservableCollection<MediaFileInfo> RecentScreenshots
        {
            get { return _recentScreenshots; }
            set { Set(() => RecentScreenshots, ref _recentScreenshots, value); }
        }

        /// <summary>The screenshot list that opened the viewer and deletes its files.</summary>
        public VMScreenshot Parent { get; set; }

        public event EventHandler Closed;

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(Close)); }
        }

        private RelayCommand<ShareCommandType> _shareCommand;

        public ICommand ShareCommand
        {
            get { return _shareCommand ?? (_shareCommand = new RelayCommand<ShareCommandType>(type => VMPublish.Show(SelectedImage, type))); }
        }

        public bool CanDeleteImage(MediaFileInfo image)
        {
            return image != null && File.Exists(image.FullPath) && !SystemFileHelper.CheckFileIsInUse(image.FullPath);
        }

        public void DeleteImage(MediaFileInfo image)
        {
            if (Parent != null)
            {
                Parent.DeleteScreenshot(image);
            }
        }

        public void Close()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        /// <summary>Run by the main window once the viewer is closed.</summary>
        public void OnClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
