using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    /// <summary>
    /// Shows the game cast's recordings (screenshots and videos) one by one over the main window, from the one the
    /// user opened in the recordings page; deletes the one shown.
    /// </summary>
    public class VMRecordingViewer : BaseViewModel
    {
        private MediaFileInfo _selectedMedia;

        public MediaFileInfo SelectedMedia
        {
            get { return _selectedMedia; }
            set { Set(() => SelectedMedia, ref _selectedMedia, value); }
        }

        private VMRecordings _parent;

        /// <summary>The recordings page that opened the viewer: its list is the one shown.</summary>
        public VMRecordings Parent
        {
            get { return _parent; }
            set { Set(() => Parent, ref _parent, value); }
        }

        public event EventHandler Closed;

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(() => ViewModelLocator.MainWindowVM.CloseModalWindow(this))); }
        }

        private RelayCommand<MediaFileInfo> _deleteCommand;

        /// <summary>Moves the recording to the recycle bin; the recordings page drops it when the file is gone.</summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand<MediaFileInfo>(media =>
                {
                    if (Parent != null)
                    {
                        Parent.DeleteRecordings(media ?? SelectedMedia);
                    }
                }));
            }
        }

        /// <summary>Run by the main window once the viewer is closed.</summary>
        public void OnClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
