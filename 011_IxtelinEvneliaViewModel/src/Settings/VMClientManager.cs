/*
 * Acts as the view model for a client-management settings screen. It mirrors the service's client
 * list into an observable collection shown grouped by ClientGroup, and exposes commands to
 * download and install, cancel a download, set up, edit and toggle auto-install for a client.
 * OnViewLoaded fills the list and subscribes to service events, and OnViewUnloaded unsubscribes.
 * Service change events update the matching entry by ClientType and re-evaluate four commands. Two
 * dictionaries keyed by ClientType hold the cancellation source of each download in flight and
 * which clients this instance has downloaded.
 */
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.ClientManager;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.ClientManager;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Data;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    public class VMClientManager : BaseViewModel
    {
        private ClientManagerService _service;
        /// <summary>
        /// Can be null; every view-state switch checks it first and is skipped when there is no
        /// view.
        /// </summary>
        private IClientManagerView _view;

        /// <summary>
        /// An entry exists from the start of Install until its download ends or is cancelled. Its
        /// presence blocks a second Install for the same ClientType and is required by
        /// CanCancelInstall.
        /// </summary>
        private Dictionary<string, System.Threading.CancellationTokenSource> _downloadCancellationTokenSrcs = new Dictionary<string, System.Threading.CancellationTokenSource>();
        /// <summary>
        /// Holds true for ClientTypes that Install downloaded successfully since the last
        /// OnViewLoaded, which clears it. Install uses it to choose the second argument of
        /// CheckIsDownloaded.
        /// </summary>
        private Dictionary<string, bool> _isDownloadedCache = new Dictionary<string, bool>();

        public VMClientManager()
        {
            _service = ClientManagerService.Default;
            // _clients is a field initializer, so it already exists here. The grouped view wraps
            // that same collection, which OnViewLoaded later fills in place.
            GroupedClients = (CollectionView)CollectionViewSource.GetDefaultView(_clients);
            PropertyGroupDescription description = new PropertyGroupDescription("ClientGroup");
            GroupedClients.GroupDescriptions.Add(description);
        }

        #region Visual Presenter
        /// <summary>
        /// Sets the view state from the service's IsInitializing and replaces the list with fresh
        /// clones. It then subscribes to service events, resets the download cache and awaits a
        /// refresh of installation state. Because it is async void, callers cannot await it.
        /// </summary>
        public async void OnViewLoaded(IClientManagerView iview)
        {
            _view = iview;
            if (_view != null)
            {
                if (_service.IsInitializing) { _view.ViewStateGoToInitializing(); }
                else { _view.ViewStateGoToInitialized(); }
            }

            // client list
            _clients.Clear();
            foreach (var client in _service.GetClientClones())
            { _clients.Add(client); }

            // client service events
            _service.ClientChanged += OnSerivceClientChanged;
            _service.IsInitializingChanged += OnSerivceIsInitializingChanged;

            _isDownloadedCache.Clear();

            await _service.RefreshAllClientInstallationState();

        }
        public void OnViewUnloaded()
        {
            _service.ClientChanged -= OnSerivceClientChanged;
            _service.IsInitializingChanged -= OnSerivceIsInitializingChanged;
        }

        private void OnSerivceClientChanged(object sender, ClientEventArgs e)
        {
            // ignore self change event
            if (e.ChangeCode == this.GetHashCode()) { return; }

            if (e.ChangeType == ClientChangeTypes.Added)
            { _clients.Add(e.ClientClone); }
            else if (e.ChangeType == ClientChangeTypes.Removed)
            {
                // Matching is by ClientType, not by reference, because the list holds clones
                // rather than the service's objects.
                var client = _clients.FirstOrDefault(p => p.ClientType == e.ClientClone.ClientType);
                if (client != null) { _clients.Remove(client); }
            }
            else if (e.ChangeType == ClientChangeTypes.Updated)
            {
                var client = _clients.FirstOrDefault(p => p.ClientType == e.ClientClone.ClientType);
                if (client != null)
                {
                    // Copies values into the existing instance so the bound item stays the same
                    // object. The four commands are then re-evaluated because their CanExecute
                    // depends on InstallationState and HasAccountAndPassword.
                    e.ClientClone.CopyTo(client);

                    RaiseInstallCommandCanExecute();
                    RaiseCanelInstallCommandCanExecute();
                    RaiseSetupCommandCanExecute();
                    RaiseEditCommandCanExecute();
                }
            }

        }
        private void OnSerivceIsInitializingChanged(object sender, EventArgs e)
        {
            if (_view != null)
            {
                if (_service.IsInitializing) { _view.ViewStateGoToInitializing(); }
                else { _view.ViewStateGoToInitialized(); }
            }
        }
        #endregion

        #region Binding to view
        private ObservableCollection<Client> _clients = new ObservableCollection<Client>();

        public ObservableCollection<Client> Clients { get { return _clients; } }

        public const string GroupedClientsPropertyName = "GroupedClients";
        private System.Windows.Data.CollectionView groupedClients;

        public System.Windows.Data.CollectionView GroupedClients
        {
            get { return groupedClients; }
            set
            {
                // Change notifications fire only when the reference actually changes.
                if (groupedClients == value) { return; }
                RaisePropertyChanging(GroupedClientsPropertyName);
                groupedClients = value;
                RaisePropertyChanged(GroupedClientsPropertyName);
            }
        }
        #endregion

        #region Install Client

        private RelayCommand<Client> _installCommand;
        /// <summary>
        /// 安装命令
        /// </summary>
        public ICommand InstallCommand
        {
            get
            {
                return _installCommand ?? (_installCommand = new RelayCommand<Client>(Install, CanInstall));
            }
        }

        /// <summary>
        /// For example, a client in state Downloaded can be installed, while Downloading or
        /// Installed disables the command.
        /// </summary>
        public bool CanInstall(Client client)
        {
            return client != null &&
                (client.InstallationState == ClientInstallationStates.NotInstalled ||
                client.InstallationState == ClientInstallationStates.Downloaded);
        }

        /// <summary>
        /// The flow is: reserve a cancellation source, check for a cached setup, download if
        /// needed, re-read the client, then run setup. A failed setup deletes the setup file.
        /// </summary>
        public async void Install(Client client)
        {
            // Ignores a repeat Install for a ClientType whose download or check is still in
            // progress.
            if (_downloadCancellationTokenSrcs.ContainsKey(client.ClientType)) { return; }
            var downloadCancellationTokenSource = new System.Threading.CancellationTokenSource();
            _downloadCancellationTokenSrcs.Add(client.ClientType, downloadCancellationTokenSource);

            // True unless this instance already downloaded this type. For example, the first
            // Install after OnViewLoaded passes true, and a retry after a successful download
            // passes false.
            var isUnCheckAutoDownload = !_isDownloadedCache.ContainsKey(client.ClientType) || !_isDownloadedCache[client.ClientType];
            var isCacheExist = await _service.CheckIsDownloaded(client, isUnCheckAutoDownload);
            if (!isCacheExist)
            {
                try
                {
                    // [BigData]
                    DCSService.GetDetectModule<IClientManagerDetectModule>().Install(client.Name);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMClientManager] Install collect bigdata failed.\r\n{0}", ex), writable: true);
                }

                // download
                try
                {
                    await _service.DownloadClientAsync(client, downloadCancellationTokenSource.Token);
                    // Marks the type as downloaded so a later Install passes false to
                    // CheckIsDownloaded.
                    if (_isDownloadedCache.ContainsKey(client.ClientType)) { _isDownloadedCache[client.ClientType] = true; }
                    else { _isDownloadedCache.Add(client.ClientType, true); }
                }
                catch (Exception ex)
                {
                    // A download ended by CancelInstall returns silently, with no log and no
                    // failure dialog.
                    if (downloadCancellationTokenSource.IsCancellationRequested) { return; }

                    UtilityHelper.PrintLog(string.Format("Download client failed: {0}", ex), writable: true);
                    var model = ViewModelLocator.DialogWindowVM;
                    model.Content = UtilityHelper.GetStringResources("ClientManager_DownloadClientFailed");
                    model.Show();
                    return;
                }
                finally
                {
                    System.Threading.CancellationTokenSource currentSrc;
                    // Removes the entry only if it is still this call's source. CancelInstall may
                    // already have removed it, and a new Install may have added another for the
                    // same type.
                    if (_downloadCancellationTokenSrcs.TryGetValue(client.ClientType, out currentSrc) && currentSrc == downloadCancellationTokenSource) { _downloadCancellationTokenSrcs.Remove(client.ClientType); }
                }
            }
            else
            {
                // There was nothing to download, so the reservation is released at once.
                if (_downloadCancellationTokenSrcs.ContainsKey(client.ClientType)) { _downloadCancellationTokenSrcs.Remove(client.ClientType); }
            }

            // Re-reads a fresh clone so the checks below see the current state and IsAutoInstall
            // rather than the argument's.
            client = _service.GetClientClone(client.ClientType);
            // Stops if cancelled, if the client no longer exists, or if it was just downloaded and
            // IsAutoInstall is false. A client that was already downloaded goes on to setup
            // whatever IsAutoInstall says.
            if (downloadCancellationTokenSource.IsCancellationRequested || client == null || (!isCacheExist && !client.IsAutoInstall)) { return; }

            var installSuccess = true;

            // start setup
            try
            {
                await _service.InstallClientAsync(client);
            }
            catch (Exception ex)
            {
                installSuccess = false;

                UtilityHelper.PrintLog(string.Format("start client setup failed, exception: {0}", ex), writable: true);
                var model = ViewModelLocator.DialogWindowVM;
                model.Content = UtilityHelper.GetStringResources("ClientManager_ExecuteClientFailed");
                model.Show();
            }

            // Delete setup exe file if install failed.
            if (!installSuccess)
            {
                // The setup file is deleted only after a failed setup start. A successful one
                // leaves it in place.
                await _service.DeleteClientSetupFile(client);
            }
        }

        private void RaiseInstallCommandCanExecute()
        {
            if (_installCommand != null) { _installCommand.RaiseCanExecuteChanged(); }
        }

        #endregion

        #region Cancel Install Client

        private RelayCommand<Client> _cancelInstallCommand;
        /// <summary>
        /// 取消安装命令
        /// </summary>
        public ICommand CancelInstallCommand
        {
            get
            {
                return _cancelInstallCommand ?? (_cancelInstallCommand = new RelayCommand<Client>(CancelInstall, CanCancelInstall));
            }
        }

        /// <summary>
        /// Enabled only while Install holds an uncancelled source for this type and the client
        /// reports Downloading.
        /// </summary>
        public bool CanCancelInstall(Client client)
        {
            if (client == null) { return false; }
            if (!_downloadCancellationTokenSrcs.ContainsKey(client.ClientType)) { return false; }

            var tokenSource = _downloadCancellationTokenSrcs[client.ClientType];
            return client != null &&
                client.InstallationState == ClientInstallationStates.Downloading &&
                tokenSource != null && !tokenSource.IsCancellationRequested;
        }

        /// <summary>
        /// Cancelling makes the pending Install leave its catch quietly and skip setup. The entry
        /// is removed even when it was already cancelled.
        /// </summary>
        public void CancelInstall(Client client)
        {
            if (!_downloadCancellationTokenSrcs.ContainsKey(client.ClientType)) { return; }

            var tokenSource = _downloadCancellationTokenSrcs[client.ClientType];
            if (tokenSource != null && !tokenSource.IsCancellationRequested)
            {
                try
                {
                    // [BigData]
                    DCSService.GetDetectModule<IClientManagerDetectModule>().Cancel(client.Name);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMClientManager] CancelInstall collect bigdata failed.\r\n{0}", ex), writable: true);
                }

                // Cancellation comes after the data collection call, so a failure there still lets
                // the download stop.
                tokenSource.Cancel();
            }
            _downloadCancellationTokenSrcs.Remove(client.ClientType);
        }

        private void RaiseCanelInstallCommandCanExecute()
        {
            if (_cancelInstallCommand != null) { _cancelInstallCommand.RaiseCanExecuteChanged(); }
        }

        #endregion

        #region Setup Client

        private RelayCommand<Client> _setupCommand;
        /// <summary>
        /// 设置命令
        /// </summary>
        public ICommand SetupCommand
        {
            get
            {
                return _setupCommand ?? (_setupCommand = new RelayCommand<Client>(Setup, CanSetup));
            }
        }

        /// <summary>
        /// Setup and Edit need opposite values of HasAccountAndPassword, so for an installed client
        /// exactly one of the two is enabled.
        /// </summary>
        public bool CanSetup(Client client)
        {
            return client != null &&
                client.InstallationState == ClientInstallationStates.Installed &&
                !client.HasAccountAndPassword;
        }

        public void Setup(Client client)
        {
            if (client != null)
            {
                // The shared EditClientVM is initialised with the client before ViewMode is set,
                // then shown modally by the main window.
                var modal = ViewModelLocator.EditClientVM;
                modal.Initlize(client);
                modal.ViewMode = VMEditClientViewModes.Setup;

                ViewModelLocator.MainWindowVM.ShowModalWindow(modal);
            }
        }

        private void RaiseSetupCommandCanExecute()
        {
            if (_setupCommand != null) { _setupCommand.RaiseCanExecuteChanged(); }
        }

        #endregion

        #region Edit Client

        private RelayCommand<Client> _editCommand;
        /// <summary>
        /// 编辑命令
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return _editCommand ?? (_editCommand = new RelayCommand<Client>(Edit, CanEdit));
            }
        }

        public bool CanEdit(Client client)
        {
            return client != null &&
                client.InstallationState == ClientInstallationStates.Installed &&
                client.HasAccountAndPassword;
        }

        public void Edit(Client client)
        {
            if (client != null)
            {
                // Same dialog as Setup, opened in Edit mode for clients that already have
                // credentials.
                var modal = ViewModelLocator.EditClientVM;
                modal.Initlize(client);
                modal.ViewMode = VMEditClientViewModes.Edit;

                ViewModelLocator.MainWindowVM.ShowModalWindow(modal);
            }
        }

        private void RaiseEditCommandCanExecute()
        {
            if (_editCommand != null) { _editCommand.RaiseCanExecuteChanged(); }
        }

        #endregion

        #region Change IsAutoInstall

        private RelayCommand<Client> _changeIsAutoInstallCommand;
        /// <summary>
        /// 切换自动安装命令
        /// </summary>
        public ICommand ChangeIsAutoInstallCommand
        {
            get
            {
                return _changeIsAutoInstallCommand ?? (_changeIsAutoInstallCommand = new RelayCommand<Client>(ChangeIsAutoInstall, CanChangeIsAutoInstall));
            }
        }

        /// <summary>
        /// Sends this instance's hash code as the change code, which OnSerivceClientChanged uses to
        /// ignore the resulting event.
        /// </summary>
        public async void ChangeIsAutoInstall(Client client)
        {
            await _service.UpdateClientAsync(client, this.GetHashCode());
        }

        /// <summary>
        /// Only null is rejected, which is why service updates do not re-raise this command's
        /// CanExecute.
        /// </summary>
        public bool CanChangeIsAutoInstall(Client client)
        {
            return client != null;
        }

        #endregion
    }
}
