/*
 * Shows three lists of boost entries (processes, services and others) from the game boost service
 * and sends each toggle back to it. InitResources reloads the user configuration, subscribes to
 * native crashes and fills the lists on the UI thread, attaching a PropertyChanged handler to
 * every entry. Cleanup detaches those handlers and the crash subscription and empties the lists,
 * so the two calls belong together as a pair. AutoBoost reads and writes the shared UserConfig and
 * also passes each change to the boost service.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Data;
    using Model.Core;
    using Model.Games;
    using Model.System;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.Core;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.WPF.Library.MVVM.Threading;

    /// <summary>
    /// 选择加速时挂起的进程、服务和其他项，以及自动加速开关
    /// </summary>
    public class VMBoost : SlideBaseViewModel
    {
        public const string AutoBoostPropertyName = "AutoBoost";

        private readonly IGameBoostService _gameBoostService;
        /// <summary>
        /// Read in both the constructor and InitResources, so AutoBoost follows a configuration
        /// loaded after construction; while it is null, AutoBoost reads false and ignores writes.
        /// </summary>
        private UserConfig _userConfig;
        private CollectionViewSource _viewSource;

        public VMBoost(IGameBoostService gameBoostService)
        {
            // Index 0 is this page's position among the sliding utility pages.
            this.Index = 0;
            _gameBoostService = gameBoostService;
            _userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            this.Processes = new ObservableCollection<BoostProcess>();
            this.Services = new ObservableCollection<BoostService>();
            this.Others = new ObservableCollection<BoostOther>();
        }

        public ObservableCollection<BoostProcess> Processes { get; private set; }

        public ObservableCollection<BoostService> Services { get; private set; }

        public ObservableCollection<BoostOther> Others { get; private set; }

        /// <summary>
        /// 视图中的进程列表（按黑名单分组排序）
        /// </summary>
        public CollectionViewSource ViewSource
        {
            get { return _viewSource; }
            // A newly assigned view source is pointed at Processes, so the view's list always
            // shows the live collection; assigning null stores it without other effects.
            set
            {
                if (_viewSource != value)
                {
                    _viewSource = value;
                    if (_viewSource != null)
                    {
                        _viewSource.Source = this.Processes;
                    }
                }
            }
        }

        /// <summary>
        /// 游戏启动时自动加速
        /// </summary>
        public bool AutoBoost
        {
            get { return _userConfig != null && _userConfig.AutoBoost; }
            set
            {
                // Stops when no config is loaded or the value is unchanged, which also avoids a
                // needless save and notification.
                if (_userConfig == null || _userConfig.AutoBoost == value)
                {
                    return;
                }

                // Order: the in-memory config first, then the boost service's config in the
                // current user's directory, then the saved user config, then the UI notification.
                _userConfig.AutoBoost = value;
                _gameBoostService.ChangeConfigInfo(ConstantResource.CurrentUserConfigDirectory, value);
                ConfigService.SaveUserConfigAsync(_userConfig);
                this.RaisePropertyChanged(AutoBoostPropertyName);
            }
        }

        public async Task InitResources()
        {
            _userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            _gameBoostService.NativeDllCrashed += this.GameBoostService_NativeDllCrashed;
            // Raised after reloading the config so a binding made before the config existed shows
            // the loaded value.
            this.RaisePropertyChanged(AutoBoostPropertyName);

            // The three lists are fetched one after another; only the collection updates run on
            // the dispatcher.
            var processes = await _gameBoostService.GetProcessesAsync();
            var services = await _gameBoostService.GetServicesAsync();
            var others = await _gameBoostService.GetOthersAsync();

            await DispatcherHelper.InvokeAsync(() =>
            {
                Fill(this.Processes, processes, this.BoostProcess_PropertyChanged);
                Fill(this.Services, services, this.BoostService_PropertyChanged);
                Fill(this.Others, others, this.BoostOther_PropertyChanged);
            });
        }

        public override void Cleanup()
        {
            _gameBoostService.NativeDllCrashed -= this.GameBoostService_NativeDllCrashed;
            Clear(this.Processes, this.BoostProcess_PropertyChanged);
            Clear(this.Services, this.BoostService_PropertyChanged);
            Clear(this.Others, this.BoostOther_PropertyChanged);
        }

        private static void Fill<T>(ObservableCollection<T> target, Tuple<OperateResult, IEnumerable<T>> result, PropertyChangedEventHandler handler)
            where T : BoostObject
        {
            // Existing entries are unhooked and removed first, so a second fill leaves one handler
            // per entry.
            Clear(target, handler);
            // A failed result or a null list leaves the target empty.
            if (result.Item1 != OperateResult.Success || result.Item2 == null)
            {
                return;
            }

            foreach (var item in result.Item2)
            {
                item.PropertyChanged += handler;
                target.Add(item);
            }
        }

        private static void Clear<T>(ObservableCollection<T> target, PropertyChangedEventHandler handler)
            where T : BoostObject
        {
            foreach (var item in target)
            {
                // Handlers are detached before Clear, because afterwards the items can no longer
                // be reached through the collection.
                item.PropertyChanged -= handler;
            }
            target.Clear();
        }

        private void BoostProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two flags a process entry carries for the user reach the service; other
            // property changes are ignored.
            if (e.PropertyName == "NeedBoost" || e.PropertyName == "BlackList")
            {
                this.CheckResult(_gameBoostService.SetProcessStatus((BoostProcess)sender), "SetProcessStatus");
            }
        }

        private void BoostService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NeedBoost")
            {
                this.CheckResult(_gameBoostService.SetServiceStatus((BoostService)sender), "SetServiceStatus");
            }
        }

        private void BoostOther_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NeedBoost")
            {
                this.CheckResult(_gameBoostService.SetOtherStatus((BoostOther)sender), "SetOtherStatus");
            }
        }

        /// <summary>
        /// Failures are only logged with the operation name and result; the entry keeps the value
        /// that was set.
        /// </summary>
        private void CheckResult(OperateResult result, string operation)
        {
            if (result != OperateResult.Success)
            {
                UtilityHelper.PrintLog(string.Format("[VMBoost] {0} failed: {1}", operation, result));
            }
        }

        private void GameBoostService_NativeDllCrashed(object sender, NativeDllCrashedEventArgs e)
        {
            // Forwards the crash as a messenger notification carrying the log file path, for any
            // receiver that listens.
            this.MessengerInstance.Send(new NotificationMessage<NativeDllCrashMessage>(new NativeDllCrashMessage(e.LogFilePath)));
        }
    }
}
