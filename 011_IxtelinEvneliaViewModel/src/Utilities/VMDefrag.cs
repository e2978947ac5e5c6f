/*
 * Manages the list of folders to defragment and runs the defragmentation one folder at a time.
 * InitDefragItems merges the service's saved items with game-box games that are neither listed yet
 * nor on the user's removal list. It marks items on an SSD as not needing defrag and fills
 * DefragItems on the UI thread. Adding or removing an item updates both the service and the saved
 * removal list, so a removed game is not added back on the next load. Defrag walks the marked
 * items in order and collects their results, while Stop asks the service to stop and keeps further
 * items from starting.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using Model.Core;
    using Model.Games;
    using Model.Utilities;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.Core;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.Evnelia.ViewModel.Games;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.WPF.Library.MVVM.Threading;

    /// <summary>
    /// 整理游戏文件的磁盘碎片：游戏盒中的游戏和用户添加的目录
    /// </summary>
    public class VMDefrag : SlideBaseViewModel
    {
        private readonly IDefragService _defragService;
        /// <summary>
        /// Targets the user has removed, so InitDefragItems skips them; it is null until
        /// InitDefragItems has read it, and AddGame and RemoveDefragItem allow for that.
        /// </summary>
        private RemovedDefragItemList _removedItems;
        private RelayCommand _addGameCommand;
        private RelayCommand<DefragItem> _removeDefragItemCommand;
        private RelayCommand _defragCommand;
        private RelayCommand _stopCommand;
        private bool _isDefraging;
        /// <summary>
        /// Set by Stop and checked before each item, so the loop ends even when the current service
        /// call returns normally.
        /// </summary>
        private bool _isStopped;
        private int _progress;
        private DefragItem _currentDefragItem;

        public VMDefrag(IDefragService defragService)
        {
            this.Index = 3;
            _defragService = defragService;
            // The service's progress events replace the value for the current item; Defrag resets
            // it to 0 before each item.
            _defragService.DefragProgressChanged += (s, e) => this.Progress = e.Progress;
            _defragService.NativeDllCrashed += (s, e) => this.MessengerInstance.Send(new NotificationMessage<NativeDllCrashMessage>(new NativeDllCrashMessage(e.LogFilePath)));
            this.DefragItems = new ObservableCollection<DefragItem>();
            this.DefragResults = new ObservableCollection<DefragResult>();
        }

        public ObservableCollection<DefragItem> DefragItems { get; private set; }

        public ObservableCollection<DefragResult> DefragResults { get; private set; }

        public bool IsDefraging
        {
            get { return _isDefraging; }
            private set
            {
                if (_isDefraging != value)
                {
                    _isDefraging = value;
                    this.RaisePropertyChanged("IsDefraging");
                }
            }
        }

        public int Progress
        {
            get { return _progress; }
            private set
            {
                if (_progress != value)
                {
                    _progress = value;
                    this.RaisePropertyChanged("Progress");
                }
            }
        }

        public DefragItem CurrentDefragItem
        {
            get { return _currentDefragItem; }
            private set
            {
                if (_currentDefragItem != value)
                {
                    _currentDefragItem = value;
                    this.RaisePropertyChanged("CurrentDefragItem");
                }
            }
        }

        /// <summary>
        /// 载入整理项：已保存的项，加上游戏盒中尚未加入且未被用户删除的游戏
        /// </summary>
        public async void InitDefragItems()
        {
            try
            {
                // A missing saved list becomes an empty one, so the filter below needs no null
                // check.
                _removedItems = await ConfigService.ReadUserDefragRemoveListAsync() ?? new RemovedDefragItemList();
                var result = await _defragService.GetDefragItemsAsync();
                var items = result.Item2.ToList();

                var gameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;
                if (gameBox != null)
                {
                    // Games without an existing work path are skipped. Example: a game at
                    // D:\Games\X\ matches a saved item D:\games\x, because SameTarget ignores case
                    // and trailing slashes, so it is not added twice.
                    var newItems = gameBox.GetGames()
                        .Where(g => !string.IsNullOrEmpty(g.WorkPath) && Directory.Exists(g.WorkPath))
                        .Select(g => new DefragItem { Name = g.Name, Target = g.WorkPath, WorkPath = g.WorkPath, IconSource = g.IconSource })
                        .Where(i => !items.Any(d => SameTarget(d.Target, i.Target)) && !_removedItems.Any(r => SameTarget(r.Target, i.Target)))
                        .ToList();
                    // New games join the list only if the service accepted them; when
                    // AddDefragItems fails they are left out of this load and offered again on the
                    // next one.
                    if (newItems.Count > 0 && _defragService.AddDefragItems(newItems) == OperateResult.Success)
                    {
                        items.AddRange(newItems);
                    }
                }

                foreach (var item in items)
                {
                    // Path.GetPathRoot gives for example "C:\", which is trimmed to "C:" before
                    // the SSD check; items on an SSD start with IsNeedDefrag false.
                    item.IsResideInSSD = _defragService.CheckIsSSDDevice(Path.GetPathRoot(item.Target).TrimEnd('\\', '/'));
                    item.IsNeedDefrag = !item.IsResideInSSD;
                }

                await DispatcherHelper.InvokeAsync(() =>
                {
                    // Clearing and refilling on the dispatcher makes a second load replace the
                    // list instead of duplicating it.
                    this.DefragItems.Clear();
                    items.ForEach(this.DefragItems.Add);
                    this.RaiseCanDefrag();
                });
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMDefrag] InitDefragItems failed.\r\n{0}", ex));
            }
        }

        public ICommand AddGameCommand
        {
            get { return _addGameCommand ?? (_addGameCommand = new RelayCommand(this.AddGame, () => !this.IsDefraging)); }
        }

        private async void AddGame()
        {
            // The folder dialog opens in Program Files; a cancelled dialog or an already listed
            // folder (by SameTarget) adds nothing.
            var result = FolderBrowserService.ShowFolderDialog(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            if (!result.IsValid || this.DefragItems.Any(d => SameTarget(d.Target, result.SelectedPath)))
            {
                return;
            }

            // The name is the last folder name: "D:\Games\X\" is trimmed to "D:\Games\X", which
            // gives "X".
            var item = new DefragItem { Name = Path.GetFileName(result.SelectedPath.TrimEnd('\\', '/')), Target = result.SelectedPath, WorkPath = result.SelectedPath };
            // The item is shown only after the service has stored it.
            if (_defragService.AddDefragItems(new[] { item }) != OperateResult.Success)
            {
                return;
            }

            item.IsResideInSSD = _defragService.CheckIsSSDDevice(Path.GetPathRoot(item.Target).TrimEnd('\\', '/'));
            item.IsNeedDefrag = !item.IsResideInSSD;
            this.DefragItems.Add(item);
            // A folder that was removed before is taken off the removal list, and the list is
            // saved, so the next load does not skip it.
            if (_removedItems != null && _removedItems.RemoveAll(r => SameTarget(r.Target, item.Target)) > 0)
            {
                await ConfigService.SaveUserDefragRemoveListAsync(_removedItems);
            }
            this.RaiseCanDefrag();
        }

        public ICommand RemoveDefragItemCommand
        {
            get { return _removeDefragItemCommand ?? (_removeDefragItemCommand = new RelayCommand<DefragItem>(this.RemoveDefragItem, i => i != null && !this.IsDefraging)); }
        }

        private async void RemoveDefragItem(DefragItem item)
        {
            // Neither the view nor the removal list changes unless the service deletes the item.
            if (_defragService.DeleteDefragItem(item) != OperateResult.Success)
            {
                return;
            }

            this.DefragItems.Remove(item);
            _removedItems = _removedItems ?? new RemovedDefragItemList();
            // Recording the target keeps InitDefragItems from adding the same game back from the
            // game box.
            _removedItems.Add(new RemovedDefragItem { Name = item.Name, Target = item.Target });
            await ConfigService.SaveUserDefragRemoveListAsync(_removedItems);
            this.RaiseCanDefrag();
        }

        public ICommand DefragCommand
        {
            // Enabled only when idle and at least one item has IsNeedDefrag set; a list holding
            // only SSD folders starts out disabled.
            get { return _defragCommand ?? (_defragCommand = new RelayCommand(this.Defrag, () => !this.IsDefraging && this.DefragItems.Any(i => i.IsNeedDefrag))); }
        }

        private async void Defrag()
        {
            this.IsDefraging = true;
            _isStopped = false;
            // Results from an earlier run are cleared first, so DefragResults holds only this
            // run's results.
            this.DefragResults.Clear();
            this.RaiseCanDefrag();
            try
            {
                // ToList takes a snapshot of the marked items before the loop starts its awaits.
                foreach (var item in this.DefragItems.Where(i => i.IsNeedDefrag).ToList())
                {
                    if (_isStopped)
                    {
                        break;
                    }

                    this.CurrentDefragItem = item;
                    this.Progress = 0;
                    var result = await _defragService.StartDefragAsync(item);
                    // Only successful runs with a result are listed; a failed item is skipped and
                    // the loop goes on.
                    if (result.Item1 == OperateResult.Success && result.Item2 != null)
                    {
                        this.DefragResults.Add(result.Item2);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole run, and finally still resets the busy state.
                UtilityHelper.PrintLog(string.Format("[VMDefrag] Defrag failed.\r\n{0}", ex));
            }
            finally
            {
                this.CurrentDefragItem = null;
                this.IsDefraging = false;
                this.RaiseCanDefrag();
            }
        }

        public ICommand StopCommand
        {
            // Enabled only while a run is in progress.
            get { return _stopCommand ?? (_stopCommand = new RelayCommand(this.Stop, () => this.IsDefraging)); }
        }

        private void Stop()
        {
            // The flag is set before the service is told to stop, so when StartDefragAsync
            // returns, the loop sees it and starts no further item.
            _isStopped = true;
            _defragService.StopDefrag();
        }

        private void RaiseCanDefrag()
        {
            // Any command may not have been built yet, hence the null-conditional calls; all four
            // depend on IsDefraging or on the list's contents.
            _defragCommand?.RaiseCanExecuteChanged();
            _stopCommand?.RaiseCanExecuteChanged();
            _addGameCommand?.RaiseCanExecuteChanged();
            _removeDefragItemCommand?.RaiseCanExecuteChanged();
        }

        private static bool SameTarget(string first, string second)
        {
            // Only trailing separators are trimmed and case is ignored: "C:\Games\" equals
            // "c:\games", but it does not equal "c:/games", because the inner separators differ.
            return string.Equals((first ?? string.Empty).TrimEnd('\\', '/'), (second ?? string.Empty).TrimEnd('\\', '/'), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
