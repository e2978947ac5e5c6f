/*
 * Edits one game's save folders in a modal window without touching the game until the user
 * confirms. Init copies the current paths, and the add and remove commands change only those
 * copies. UpdateCommand is enabled only while every copy names an existing directory. Confirming
 * closes the window and then raises Updating with the original list and freshly built entries;
 * cancelling only closes it.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using Model.Utilities;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;

    /// <summary>
    /// 手动设置游戏的存档位置：编辑路径的副本，确认时以 Updating 事件交出旧路径和新路径
    /// </summary>
    public class VMSaveGameLocationSetting : BaseViewModel
    {
        private RelayCommand _addSaveLocationCommand;
        private RelayCommand<GameSavePathInfo> _removeSaveLocationCommand;
        private RelayCommand _updateCommand;
        private RelayCommand _cancelCommand;

        public VMSaveGameLocationSetting()
        {
            this.SavePathes = new ObservableCollection<GameSavePathInfo>();
        }

        public event EventHandler<VMSaveGameLocationSettingUpdateEventArgs> Updating;

        public GameSave GameSave { get; private set; }

        public ObservableCollection<GameSavePathInfo> SavePathes { get; private set; }

        public void Init(GameSave gameSave)
        {
            this.GameSave = gameSave;
            this.SavePathes.Clear();
            // Each path is cloned, so edits made in the window stay off the GameSave until Update.
            if (gameSave.GameSavesPath != null)
            {
                foreach (var path in gameSave.GameSavesPath)
                {
                    this.SavePathes.Add((GameSavePathInfo)path.Clone());
                }
            }
            // An empty list gets one blank row to fill in. Update stays disabled until that row
            // holds an existing folder.
            if (this.SavePathes.Count == 0)
            {
                this.SavePathes.Add(new GameSavePathInfo());
            }
            this.RaisePropertyChanged("GameSave");
            this.RaiseUpdateCanExecute();
        }

        public ICommand AddSaveLocationCommand
        {
            get { return _addSaveLocationCommand ?? (_addSaveLocationCommand = new RelayCommand(() => { this.SavePathes.Add(new GameSavePathInfo()); this.RaiseUpdateCanExecute(); })); }
        }

        public ICommand RemoveSaveLocationCommand
        {
            get
            {
                return _removeSaveLocationCommand ?? (_removeSaveLocationCommand = new RelayCommand<GameSavePathInfo>(p =>
                {
                    this.SavePathes.Remove(p);
                    this.RaiseUpdateCanExecute();
                }, p => p != null));
            }
        }

        public ICommand UpdateCommand
        {
            get { return _updateCommand ?? (_updateCommand = new RelayCommand(this.Update, this.CanUpdate)); }
        }

        private bool CanUpdate()
        {
            return this.GameSave != null && this.SavePathes.Count > 0
                && this.SavePathes.All(p => !string.IsNullOrWhiteSpace(p.FullPath) && Directory.Exists(p.FullPath));
        }

        private void Update()
        {
            // Only FullPath and the two file lists are carried over; the other two constructor
            // arguments are passed as null.
            var news = this.SavePathes.Select(p => new GameSavePathInfo(null, p.FullPath, p.FullPath, null)
            {
                DefinedFiles = p.DefinedFiles,
                ExcludedFiles = p.ExcludedFiles
            }).ToList();
            // GameSave.GameSavesPath is still the untouched original here, because Init gave the
            // window clones.
            var args = new VMSaveGameLocationSettingUpdateEventArgs(this.GameSave.GameSavesPath, news);
            // The window is closed first, so Updating handlers run after it is gone.
            this.Close();
            this.Updating?.Invoke(this, args);
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(this.Close)); }
        }

        private void Close()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        /// <summary>
        /// This is public because CanUpdate also depends on path text and folder existence, which
        /// this class does not observe. Whatever changes them must call it to refresh the button.
        /// </summary>
        public void RaiseUpdateCanExecute()
        {
            _updateCommand?.RaiseCanExecuteChanged();
        }
    }
}
