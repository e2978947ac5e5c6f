/*
 * The static Show ignores a null file and loads the locator's PublishVM with the file and share
 * type before showing it modally. Publish routes YouTube video and Twitter picture commands to
 * their own methods on the in-game media view model, sends every other type to Facebook, and
 * closes the window. CancelCommand only closes it.
 */
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// Shares a screenshot or video (PublishView): the user gives a title and a description, and the share runs in
    /// the background through the game cast's media sharing (VMGamecastMedias).
    /// </summary>
    public class VMPublish : BaseViewModel
    {
        private MediaFileInfo _mediaFile;

        public MediaFileInfo MediaFile
        {
            get { return _mediaFile; }
            set
            {
                // Set returns true only on a real change, so assigning the same file again leaves
                // a Title the user already edited untouched; a null file keeps the old Title.
                if (Set(() => MediaFile, ref _mediaFile, value) && value != null)
                {
                    Title = value.Name;
                }
            }
        }

        private ShareCommandType _shareCommandType;

        public ShareCommandType ShareCommandType
        {
            get { return _shareCommandType; }
            set { Set(() => ShareCommandType, ref _shareCommandType, value); }
        }

        private string _title = string.Empty;

        public string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }

        private string _description = string.Empty;

        public string Description
        {
            get { return _description; }
            set { Set(() => Description, ref _description, value); }
        }

        private RelayCommand _publishCommand;

        public ICommand PublishCommand
        {
            // Publishing is offered only once a file is set, which Publish relies on when it reads
            // MediaFile.Name and FullPath.
            get { return _publishCommand ?? (_publishCommand = new RelayCommand(Publish, () => MediaFile != null)); }
        }

        private RelayCommand _cancelCommand;

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => ViewModelLocator.MainWindowVM.CloseModalWindow(this))); }
        }

        /// <summary>Opens the publish window for the file.</summary>
        public static void Show(MediaFileInfo file, ShareCommandType type)
        {
            if (file == null)
                return;

            var vm = ViewModelLocator.PublishVM;
            vm.MediaFile = file;
            vm.ShareCommandType = type;
            ViewModelLocator.MainWindowVM.ShowModalWindow(vm, true);
        }

        private void Publish()
        {
            var medias = ViewModelLocator.GameCastIngameMediasVM;
            // The setter may store null, so an empty string is sent instead.
            string description = Description ?? string.Empty;
            switch (ShareCommandType)
            {
                case ShareCommandType.ShareVideoToYouTube:
                    medias.ShareMediaToYouTube(MediaFile.Name, MediaFile.FullPath, Title, description, ShareCommandType);
                    break;
                case ShareCommandType.SharePictureToTwitter:
                    // The Twitter call takes no title or file name, only the path and the
                    // description as the text.
                    medias.SharePictureToTwitter(MediaFile.FullPath, description, ShareCommandType);
                    break;
                // Every other command type, including Facebook pictures and videos, goes to the
                // Facebook method.
                default:
                    medias.ShareMediaToFaceBook(MediaFile.Name, MediaFile.FullPath, Title, description, ShareCommandType);
                    break;
            }

            // The window closes right after the share is handed off; the upload continues on the
            // media view model.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }
    }
}
