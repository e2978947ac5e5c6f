/*
 * Loads tweak items from the tweak service into a bound collection, shows them through a filtered
 * and grouped view, and runs commands that apply, import, export and restore tweaks. Expert mode
 * controls which items the view shows and which comparison sets each item's HasBeenTweaked flag,
 * and every change to it is saved to the user config. The apply and restore commands show a modal
 * progress tip, call the service, wait, and then show a dialog; closing that dialog hides the
 * progress tip, and on success the items are reloaded through InitResources. Usage reports to the
 * detect module sit in try/catch blocks, so their failures are only logged. TweakItemsView has to
 * be assigned before ExpertMode changes or before InitResources finishes loading, because both use
 * it without a null check.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Data;
    using System.Windows.Input;
    using Model.BigData.Interfaces;
    using Model.Core;
    using Model.Games;
    using Model.System;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.BigData;
    using Ixtelin.Evnelia.Services.Core;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.Evnelia.ViewModel.Commons;
    using Ixtelin.WPF.Library.Helper;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.WPF.Library.MVVM.Threading;
    public class VMTweak : SlideBaseViewModel
    {
        public const string TweaksItemCollectionPropertyName = "TweaksItemCollection";
        public const string ExpertModePropertyName = "ExpertMode";

        private UserConfig _userConfig;
        private ITweakService _tweakService;
        private TweakItems _tweaksItemCollection;
        private CollectionViewSource _tweakItemsView;        
        private bool _expertMode;
        private RelayCommand _optimizeCommand;
        private RelayCommand _importTweaksCommand;
        private RelayCommand _exportTweaksCommand;
        private RelayCommand _restoreToIxtelinDefaultCommand;
        private RelayCommand _restoreToWindowsDefaultCommand;
        private RelayCommand<TweakItem> _saveTweakItemCommand;
        private string _defaultValue = UtilityHelper.GetStringResources("Tweaks_NewValue_Value");

        public VMTweak(ITweakService tweakService)
        {
            // Unlike the other commands, this one is created eagerly instead of lazily in its
            // getter; its CanExecute only rejects a null item.
            _saveTweakItemCommand = new RelayCommand<TweakItem>(this.SaveTweakItem, this.CanSaveTweakItem);
            this.Index = 2;
            _tweakService = tweakService;
            // Unsubscribed in Cleanup.
            _tweakService.NativeDllCrashed += TweakServer_NativeDllCrashed;
            // The "as" cast gives null when the repository entry is not a UserConfig, and the next
            // line then throws, so the entry must already be loaded.
            _userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            // Sets the field directly so that construction does not save the config, raise a
            // change, or touch the view, which is still unassigned.
            _expertMode = _userConfig.TweakExpertMode;
            // Starts with an empty collection so that CanOptimize, Clear and Add never see null
            // before the first load.
            this.TweaksItemCollection = new TweakItems();
        }

        public TweakItems TweaksItemCollection
        {
            get
            {
                return _tweaksItemCollection;
            }
            set
            {
                if (_tweaksItemCollection != value)
                {
                    _tweaksItemCollection = value;
                    this.RaisePropertyChanged(TweaksItemCollectionPropertyName);
                }
            }
        }

        public CollectionViewSource TweakItemsView
        {
            get
            {
                return _tweakItemsView;
            }
            set
            {
                if (value != _tweakItemsView)
                {
                    _tweakItemsView = value;
                    // In expert mode with no groups yet, the setter adds grouping by
                    // HasBeenTweaked and does not attach the filter. In every other case it
                    // attaches the filter. A later ExpertMode change or InitResources attaches it
                    // in either case.
                    if (this.ExpertMode && _tweakItemsView.GroupDescriptions.Count == 0)
                    {
                        _tweakItemsView.GroupDescriptions.Add(new PropertyGroupDescription("HasBeenTweaked"));
                    }
                    else
                    {
                        _tweakItemsView.Filter += this.TweakItemsView_Filter;
                    }
                }
            }
        }

        public bool ExpertMode
        {
            get
            {
                return _expertMode;
            }
            set
            {
                // Order matters here: the setter saves the new mode, recomputes HasBeenTweaked
                // with the new comparison, and only then reattaches the filter, so the view is
                // filtered against updated flags and the new mode.
                if ((_expertMode != value))
                {
                    _expertMode = value;
                    this.RaisePropertyChanged(ExpertModePropertyName);
                    _userConfig.TweakExpertMode = value;
                    // This save is not awaited, so the setter continues before the config is
                    // written.
                    ConfigService.SaveUserConfigAsync(_userConfig);
                    this.ResetIsTweaked();

                    // Removing the handler before adding it keeps a single subscription. Adding it
                    // again makes the CollectionViewSource apply the filter again.
                    _tweakItemsView.Filter -= TweakItemsView_Filter;
                    _tweakItemsView.Filter += TweakItemsView_Filter;
                }
            }
        }

        public ICommand OptimizeCommand
        {
            get
            {
                return _optimizeCommand ?? (_optimizeCommand = new RelayCommand(this.Optimize, this.CanOptimize));
            }
        }

        private bool CanOptimize()
        {
            // Expert mode looks for a selected item whose ValueNew differs from its default;
            // normal mode compares RecommendValue instead. For example, a selected item with
            // ValueDefault "1" and RecommendValue "1" does not enable the command in normal mode.
            if (_expertMode)
            {
                return _tweaksItemCollection.Any(t => t.ValueDefault != t.ValueNew && t.IsSelectedForTweak);
            }
            else
            {                
                return _tweaksItemCollection.Any(t => t.ValueDefault != t.RecommendValue && t.IsSelectedForTweak);
            }            
        }

        private async void Optimize()
        {
            // This is a deferred query, so All and StartTweak each enumerate the collection as it
            // stands at that moment.
            var tweakItems = TweaksItemCollection.Where(t => t.IsSelectedForTweak);

            string caption,content;

            caption = UtilityHelper.GetStringResources("InformationTitle");            

            if (_expertMode)
            {
                // All returns true for an empty sequence, so with no selected items this path also
                // shows the "not set" tip. No progress tip has been shown yet on this path.
                if (tweakItems.All(t => t.ValueNew == t.ValueDefault))
                {
                    content = UtilityHelper.GetStringResources("Tweaks_NotSetNewValueTip");
                    this.ShowTipDialog(caption, content);
                    return;
                }
            }
            // The progress tip stays open until the dialog from ShowTipDialog is closed.
            this.ShowAnalyzingTip();
            // Runs synchronously on the calling thread; the delay below comes only after the
            // service has returned.
            var operateResult = _tweakService.StartTweak(tweakItems, _expertMode);

            //big data collecting
            try
            {
                DCSService.GetDetectModule<ITweaksDetectModule>().Optimize(this.ExpertMode);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMTweak] Optimize collect bigdata failed.\r\n{0}", ex));        
            }                          
         
            // Fixed one-second pause before the result is reported.
            await Task.Delay(1000);
            if (operateResult == OperateResult.Success)
            {
                // Reloads the items before the success dialog appears, so the list already shows
                // the new state.
                await this.InitResources();
                content = UtilityHelper.GetStringResources("Tweaks_OptimizeSucceed");
                this.ShowTipDialog(caption, content);
            }
            else
            {
                content = UtilityHelper.GetStringResources("Tweaks_TweakFailedTip");
                this.ShowTipDialog(caption, content);
            }
        }

        public ICommand ImportTweaksCommand
        {
            get
            {
                return _importTweaksCommand ?? (_importTweaksCommand = new RelayCommand(this.ImportTweaksCore));
            }
        }

        private async void ImportTweaksCore()
        {
            var result = FileDialogService.ShowOpenFileDialog(
               "Xml documents (.xml)|*.xml", ".xml",
               Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // A cancelled or invalid dialog ends the import without any message.
            if (!result.IsValid)
            {
                return;
            }
            TweakInfomation info = null;
            string caption = UtilityHelper.GetStringResources("InformationTitle");

            OperateResult operateResult;
            try
            {
                info = XmlHelper.Deserialize<TweakInfomation>(result.Stream);
                // A file saved on a different system version is rejected with its own tip.
                if (info.System != SystemInfo.SystemVersion)
                {
                    string content3 = UtilityHelper.GetStringResources("Tweaks_ImportFailedTip2");
                    this.ShowTipDialog(caption, content3);
                    return;
                }
            }
            catch
            {
                string content2 = UtilityHelper.GetStringResources("Tweaks_ImportFailedTip1");
                this.ShowTipDialog(caption, content2);
                return;
            }
            finally
            {
                // Runs on every path, including both early returns, so the opened file is always
                // closed.
                result.Stream.Close();
            }
            operateResult = _tweakService.ImportTweaksToDB(info.TweakItems);

            //big data collecting
            try
            {
                DCSService.GetDetectModule<ITweaksDetectModule>().ImportTweaks();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMTweak] ImportTweakCore failed.\r\n{0}", ex));        
            }                          

            if (operateResult == OperateResult.Success)
            {
               
                await this.InitResources();
                // After a successful import the view switches to expert mode, which saves the
                // setting and reapplies the filter; if expert mode is already on, the setter does
                // nothing.
                this.ExpertMode = true;
                              
            }
            else
            {
                string content = UtilityHelper.GetStringResources("Tweaks_ImportFailedTip1");
                this.ShowTipDialog(caption, content);
            }
        }

        public ICommand ExportTweaksCommand
        {
            get
            {
                return _exportTweaksCommand ?? (_exportTweaksCommand = new RelayCommand(this.ExportTweaksCore));
            }
        }

        private void ExportTweaksCore()
        {
            string fileName = UtilityHelper.GetStringResources("Tweaks_ExportTweaksDefaultFileName");
            string filter = string.Format("{0} (.xml)|*.xml", UtilityHelper.GetStringResources("FileSaverXmlFilterTitle"));
            var result = FileDialogService.ShowSaveFileDialog(fileName,
                filter,
                ".xml",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            if (!result.IsValid)
            {
                return;
            }

            try
            {
                // The writer wraps the dialog's stream, so disposing it also closes the file
                // before Process.Start opens it.
                using (var sw=new StreamWriter(result.Stream,Encoding.UTF8))
                {
                    var tweakInfo = new TweakInfomation();                    
                    tweakInfo.System = SystemInfo.SystemVersion;

                    // Each item is cloned into a new collection, so serialization works on copies
                    // and the bound items are left unchanged.
                    var ti = new TweakItems();
                    foreach (var item in this.TweaksItemCollection)
                    {
                        var newItem = item.Clone();                        
                        ti.Add(newItem);
                    }
                    tweakInfo.TweakItems = ti;

                    string xmlValue= XmlHelper.Serialize(tweakInfo);
                    sw.WriteLine(xmlValue);
                }                
                
                // Opens the exported file with the shell's associated application.
                Process.Start(result.FileName);

                //big data collecting
                try
                {
                    // This try/catch sits inside the outer one, so a failed usage report is only
                    // logged and does not trigger the export-failed tip.
                    DCSService.GetDetectModule<ITweaksDetectModule>().ExportTweaks();
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMTweak] ExportTweakCore failed.\r\n{0}", ex));        
                }                          
            }
            catch
            {
                string caption = UtilityHelper.GetStringResources("InformationTitle");
                string content = UtilityHelper.GetStringResources("Tweaks_ExportFailedTip");
                this.ShowTipDialog(caption, content);
            }
            finally
            {
                result.Stream.Close();
            }
           
        }

        public ICommand RestoreToIxtelinDefaultCommand
        {
            get
            {
                return _restoreToIxtelinDefaultCommand ?? (
                    _restoreToIxtelinDefaultCommand = new RelayCommand(this.RestoreToIxtelinDefault, this.CanRestoreToIxtelinDefault));
            }

        }

        private bool CanRestoreToIxtelinDefault()
        {
            // The command is enabled only while the service reports the system as optimized.
            return _tweakService.CheckIsOptimized();            
        }
        
        private async void RestoreToIxtelinDefault()
        {           
            this.ShowAnalyzingTip();
            var operateResult = _tweakService.RestoreToIxtelinDefault();           
            // Both restore commands wait two seconds, twice the delay used after Optimize.
            await Task.Delay(2000);
            string caption = UtilityHelper.GetStringResources("InformationTitle");
            if (operateResult == OperateResult.Success)
            {
                // Unlike Optimize, this shows the success dialog before reloading the items.
                string content = UtilityHelper.GetStringResources("Tweaks_UndoIxtelinRestoreFailedSucceed");
                this.ShowTipDialog(caption, content);
                await this.InitResources();

                try
                {
                    // The usage report is sent only when the restore succeeded.
                    DCSService.GetDetectModule<ITweaksDetectModule>().RevertToIxtelinDefault();
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[Tweak] RestoreToIxtelinDefault collect bigdata failed.\r\n{0}", ex));        
                }
            }
            else
            {
                string content = UtilityHelper.GetStringResources("Tweaks_UndoIxtelinRestoreFailed");
                this.ShowTipDialog(caption, content);
            }
        }

        public ICommand RestoreToWindowsDefaultCommand
        {
            get
            {
                // This command has no CanExecute, so it is always enabled.
                return _restoreToWindowsDefaultCommand ?? (_restoreToWindowsDefaultCommand = new RelayCommand(this.RestoreToWindowsDefault));
            }
        }

        private async void RestoreToWindowsDefault()
        {
            this.ShowAnalyzingTip();
            var operateResult = _tweakService.RestoreToWindowsDefault();
            await Task.Delay(2000);
            string caption = UtilityHelper.GetStringResources("InformationTitle");
            if (operateResult == OperateResult.Success)
            {
                string content = UtilityHelper.GetStringResources("Tweaks_RestoreToWindowsDefaultSucceed");
                this.ShowTipDialog(caption, content);
                await this.InitResources();

                try
                {
                    DCSService.GetDetectModule<ITweaksDetectModule>().RevertToWindowsDefault();
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMTweak] RestoreToWindowDefault failed.\r\n{0}", ex));        
                }
            }
            else
            {
                string content = UtilityHelper.GetStringResources("Tweaks_RestoreToWindowsDefaultFailed");
                this.ShowTipDialog(caption, content);
            }
        }

        public ICommand SaveTweakItemCommand
        {
            get { return _saveTweakItemCommand; }
        }
        
        public void SaveTweakItem(TweakItem item)
        {
            // The public method checks again because it can be called directly, bypassing the
            // command.
            if (!this.CanSaveTweakItem(item))
            {
                return;
            }           
            _tweakService.SetTweakItem(item);
        }

        public bool CanSaveTweakItem(TweakItem item)
        {
            return item != null;
        }

        public override void Cleanup()
        {           
            // Clears the items and detaches both the service event and the language-change
            // registration.
            this._tweaksItemCollection.Clear();
            _tweakService.NativeDllCrashed -= TweakServer_NativeDllCrashed;
            MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this);         
        }

        public async Task InitResources()
        {
            this.MessengerInstance.Register<NotificationMessage<LanguageType>>(this, this.ReceivedLanguageChangedNotifyMessage);
            // The old items are cleared first, so the list stays empty while loading and also
            // stays empty if the load fails.
            this._tweaksItemCollection.Clear();
            await Task.Delay(200);
            var result = await _tweakService.GetTweakItemsAsync();
            if (result.Item1 != OperateResult.Success)
            {
                return;
            }

            // Items are added and the view is refreshed through the dispatcher because the
            // collection and view are bound to the UI.
            DispatcherHelper.InvokeAsync(() =>
            {
                // Sorts by the HasBeenTweaked value returned from the service before it is
                // recomputed, so items with false come first.
                result.Item2.OrderBy(t => t.HasBeenTweaked).ToList().ForEach(ti =>
                {
                    this._tweaksItemCollection.Add(ti);
                });
                // Recomputes the flags with the current mode's comparison after all items have
                // been added.
                this.ResetIsTweaked();
                
                _tweakItemsView.Filter -= TweakItemsView_Filter;
                _tweakItemsView.Filter += TweakItemsView_Filter;
            });

        }        

        private void ShowTipDialog(string caption, string content)
        {
            var vm = ViewModelLocator.DialogWindowVM;
            vm.Caption = caption;
            vm.Content = content;
            // Closing the dialog is what hides the progress tip opened by the commands.
            vm.Closed += (s, e) => { this.HideAnalyzingTip(); };
            vm.Show();
        }

        private void ShowAnalyzingTip()
        {
            var progressView = ViewModelLocator.ProgressViewVM;
            progressView.ProgressTip = UtilityHelper.GetStringResources("Tweaks_AnalyzingTitle");
            ViewModelLocator.MainWindowVM.ShowModalWindow(progressView, true);
        }

        private void HideAnalyzingTip()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(ViewModelLocator.ProgressViewVM);
        }

        private void TweakServer_NativeDllCrashed(object sender, NativeDllCrashedEventArgs e)
        {
            // Forwards the native crash log path to messenger subscribers.
            this.MessengerInstance.Send<NotificationMessage<NativeDllCrashMessage>>(new NotificationMessage<NativeDllCrashMessage>(new NativeDllCrashMessage(e.LogFilePath)));
        }

        private void TweakItemsView_Filter(object sender, FilterEventArgs e)
        {
            // Expert mode shows every item.
            if (this.ExpertMode)
            {
                e.Accepted = true;
                return;
            }            
            var item = e.Item as TweakItem;
            // In normal mode an item is hidden when its default already equals the recommended
            // value; for example, ValueDefault "0" with RecommendValue "0" is hidden.
            if (item.ValueDefault == item.RecommendValue)
            {
                e.Accepted = false;
                return;
            }
            e.Accepted = true;


        }

        private void ResetIsTweaked()
        {
            if (this._tweaksItemCollection == null)
            {
                return;
            }

            foreach (var item in this._tweaksItemCollection)
            {
                // The flag is true when the default matches the mode's target value: ValueNew in
                // expert mode, RecommendValue otherwise. For example, in expert mode ValueDefault
                // "1" with ValueNew "1" gives true.
                if (_expertMode)
                {
                    item.HasBeenTweaked = item.ValueDefault == item.ValueNew;
                }
                else
                {
                    item.HasBeenTweaked = item.ValueDefault == item.RecommendValue;
                }
            }
        }

        private void ReceivedLanguageChangedNotifyMessage(NotificationMessage<LanguageType> obj)
        {
            _defaultValue = UtilityHelper.GetStringResources("Tweaks_NewValue_Value");
            foreach (var ti in this.TweaksItemCollection)
            {
                // Each item raises a change for its description so bindings re-read the localized
                // text.
                ti.RaiseTweaksDescribePropertyChanged();
            }

            // Clearing and adding again rebuilds the grouping; after this, grouping by
            // HasBeenTweaked applies whatever the mode is.
            _tweakItemsView.GroupDescriptions.Clear();
            _tweakItemsView.GroupDescriptions.Add(new PropertyGroupDescription("HasBeenTweaked"));
        }
    }
}
