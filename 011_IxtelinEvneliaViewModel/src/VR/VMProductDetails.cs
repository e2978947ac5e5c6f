/*
 * Shows one product and drives its installation through VRService.Default. The installation is a
 * VRProductAgent over the service's wrapper for the product's ID, and RefreshInstallation is the
 * one place that re-reads it. It runs at construction, when the agent's status or update
 * availability changes, on installed, updated and deleted messages for this product, and after
 * every command. Each refresh re-queries every command's CanExecute, which decides from the
 * wrapper's Status and flags which commands are live.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.Evnelia.Model.VR;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.VR;
    using Ixtelin.VR;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.WPF.Library.MVVM.Threading;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// A store product's page: its media, ratings and description, and its installation through the VR service
    /// (install into a chosen library, stop, continue, cancel, update, open, uninstall).
    /// </summary>
    public class VMProductDetails : BaseViewModel
    {
        private readonly Product _product;

        public VMProductDetails(Product product)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }
            _product = product;
            _productViewModel = new ProductViewModel(product);
            _ratings = new ProductRatingsViewModel(product);

            // The libraries are read once here. The first is preselected; with none,
            // SelectedLibrary stays null and install stays disabled.
            foreach (var library in VRService.Default.Libraries)
            {
                _libraries.Add(new LibraryViewModel(library));
            }
            _selectedLibrary = _libraries.FirstOrDefault();
            RefreshInstallation();

            // All three messages share one handler, which filters by product ID; they are
            // registered on Messenger.Default against this instance.
            Messenger.Default.Register<GenericMessage<VRProductWrapper>>(this, VRServiceMessageTokens.ProductInstalledMessageToken, OnProductChanged);
            Messenger.Default.Register<GenericMessage<VRProductWrapper>>(this, VRServiceMessageTokens.ProductUpdatedMessageToken, OnProductChanged);
            Messenger.Default.Register<GenericMessage<VRProductWrapper>>(this, VRServiceMessageTokens.ProductDeleteMessageToken, OnProductChanged);
        }

        public const string ProductPropertyName = "Product";
        private readonly ProductViewModel _productViewModel;
        public ProductViewModel Product
        {
            get { return _productViewModel; }
        }

        public const string RatingsPropertyName = "Ratings";
        private readonly ProductRatingsViewModel _ratings;
        public ProductRatingsViewModel Ratings
        {
            get { return _ratings; }
        }

        public const string LibrariesPropertyName = "Libraries";
        private readonly ObservableCollection<LibraryViewModel> _libraries = new ObservableCollection<LibraryViewModel>();
        public ObservableCollection<LibraryViewModel> Libraries
        {
            get { return _libraries; }
        }

        public const string SelectedLibraryPropertyName = "SelectedLibrary";
        private LibraryViewModel _selectedLibrary;
        public LibraryViewModel SelectedLibrary
        {
            get
            {
                return _selectedLibrary;
            }
            set
            {
                if (_selectedLibrary == value)
                {
                    return;
                }
                _selectedLibrary = value;
                RaisePropertyChanged(SelectedLibraryPropertyName);
                // The chosen library is part of CanInstall, so the commands are re-queried.
                RaiseCommandsCanExecute();
            }
        }

        /// <summary>The product's installation, or null while it is not in a library.</summary>
        public const string InstallationPropertyName = "Installation";
        private VRProductAgent _installation;
        public VRProductAgent Installation
        {
            get
            {
                return _installation;
            }
            private set
            {
                if (_installation == value)
                {
                    return;
                }
                // The old agent is unsubscribed before the swap, so its later changes no longer
                // trigger refreshes of this page.
                if (_installation != null)
                {
                    _installation.PropertyChanged -= Installation_PropertyChanged;
                }
                _installation = value;
                if (_installation != null)
                {
                    _installation.PropertyChanged += Installation_PropertyChanged;
                }
                RaisePropertyChanged(InstallationPropertyName);
            }
        }

        private void Installation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the agent are ignored.
            if (e.PropertyName == VRProductWrapper.StatusPropertyName || e.PropertyName == VRProductWrapper.CanUpdatePropertyName)
            {
                RefreshInstallation();
            }
        }

        private void RefreshInstallation()
        {
            // The service's lookup by product ID decides whether an installation exists; null
            // clears it.
            var wrapper = VRService.Default.GetProduct(_product.ID);
            if (wrapper == null)
            {
                Installation = null;
            }
            else if (_installation == null || _installation.Wrapper != wrapper)
            {
                // An agent for the same wrapper object is kept, along with its subscription and
                // bindings. A new one is made only when the service returns a different wrapper.
                Installation = new VRProductAgent(wrapper);
            }
            // Runs even when the agent is unchanged, because the wrapper's status may have moved.
            RaiseCommandsCanExecute();
        }

        private void OnProductChanged(GenericMessage<VRProductWrapper> msg)
        {
            // Messages without content or for another product are ignored.
            if (msg.Content == null || msg.Content.Model.ID != _product.ID)
            {
                return;
            }
            // The refresh is queued on the UI dispatcher because messages may be sent from other
            // threads, and the refresh touches bound properties and commands.
            DispatcherHelper.UIDispatcher.BeginInvoke(new Action(RefreshInstallation));
        }

        private VRProductWrapper Wrapper
        {
            get { return _installation == null ? null : _installation.Wrapper; }
        }

        private bool IsStatus(params VRProductWrapperStatuses[] statuses)
        {
            var wrapper = Wrapper;
            // False without an installation, so every status-based check below disables its
            // command in that case.
            return wrapper != null && statuses.Contains(wrapper.Status);
        }

        #region Commands

        private RelayCommand _installCommand;
        public ICommand InstallCommand
        {
            get { return _installCommand ?? (_installCommand = new RelayCommand(Install, CanInstall)); }
        }

        private void Install()
        {
            // Relies on CanInstall having ensured a selected library. The target library's ID
            // comes from that library's agent wrapper model.
            Run(() => VRService.Default.Install(_product.ID, (_selectedLibrary.Agent.Wrapper).Model.ID, _product), "install");
        }

        private bool CanInstall()
        {
            // Install is offered only while the product is in no library.
            return _installation == null && _selectedLibrary != null;
        }

        private RelayCommand _stopCommand;
        public ICommand StopCommand
        {
            get { return _stopCommand ?? (_stopCommand = new RelayCommand(Stop, CanStop)); }
        }

        private void Stop()
        {
            Run(() => VRService.Default.Stop(_product.ID), "stop");
        }

        private bool CanStop()
        {
            // Stop applies while an install or an update is waiting, preparing or downloading.
            return IsStatus(VRProductWrapperStatuses.InstallWating, VRProductWrapperStatuses.InstallPreparing, VRProductWrapperStatuses.InstallDownloading,
                VRProductWrapperStatuses.UpdateWating, VRProductWrapperStatuses.UpdatePreparing, VRProductWrapperStatuses.UpdateDownloading);
        }

        private RelayCommand _continueCommand;
        public ICommand ContinueCommand
        {
            get { return _continueCommand ?? (_continueCommand = new RelayCommand(Continue, CanContinue)); }
        }

        private void Continue()
        {
            // A stopped or failed update is continued by running Update again; a stopped or failed
            // install is resumed with InstallContinue.
            if (IsStatus(VRProductWrapperStatuses.UpdateStoped, VRProductWrapperStatuses.UpdateFailed))
            {
                Run(() => VRService.Default.Update(_product.ID, _product), "update");
            }
            else
            {
                Run(() => VRService.Default.InstallContinue(_product.ID, _product), "continue");
            }
        }

        private bool CanContinue()
        {
            return IsStatus(VRProductWrapperStatuses.InstallStoped, VRProductWrapperStatuses.InstallFailed,
                VRProductWrapperStatuses.UpdateStoped, VRProductWrapperStatuses.UpdateFailed);
        }

        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel)); }
        }

        private void Cancel()
        {
            Run(() => VRService.Default.Cancel(_product.ID), "cancel");
        }

        private bool CanCancel()
        {
            // Cancel applies to any installation except an installed product at Normal. Installed
            // with UpdateDownloading allows it, installed with Normal does not, and not installed
            // with Normal allows it.
            return _installation != null && !(Wrapper.IsInstalled && IsStatus(VRProductWrapperStatuses.Normal));
        }

        private RelayCommand _updateCommand;
        public ICommand UpdateCommand
        {
            get { return _updateCommand ?? (_updateCommand = new RelayCommand(Update, CanUpdate)); }
        }

        private void Update()
        {
            Run(() => VRService.Default.Update(_product.ID, _product), "update");
        }

        private bool CanUpdate()
        {
            // Taken from the agent's CanUpdate, whose changes also trigger a refresh.
            return _installation != null && _installation.CanUpdate;
        }

        private RelayCommand _openCommand;
        public ICommand OpenCommand
        {
            get { return _openCommand ?? (_openCommand = new RelayCommand(Open, CanOpen)); }
        }

        private void Open()
        {
            Run(() => VRService.Default.OpenProduct(_product.ID), "open");
        }

        private bool CanOpen()
        {
            // Open needs the product installed and executable. Uninstall reuses this check, so
            // both are enabled together.
            return _installation != null && Wrapper.IsInstalled && Wrapper.CanExecute;
        }

        private RelayCommand _uninstallCommand;
        public ICommand UninstallCommand
        {
            get { return _uninstallCommand ?? (_uninstallCommand = new RelayCommand(Uninstall, CanOpen)); }
        }

        /// <summary>
        /// Awaits the service's uninstall, logs any failure, and refreshes whether it succeeded or
        /// not.
        /// </summary>
        private async void Uninstall()
        {
            try
            {
                await VRService.Default.UninstallAsync(_product.ID);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [VMProductDetails] uninstall failed: {0}", ex));
            }
            RefreshInstallation();
        }

        /// <summary>
        /// Runs a service call synchronously, logs a failure under the given name, and refreshes
        /// whether or not it threw, so the page follows whatever state the service ended in.
        /// </summary>
        private void Run(Action action, string name)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [VMProductDetails] {0} failed: {1}", name, ex));
            }
            RefreshInstallation();
        }

        private void RaiseCommandsCanExecute()
        {
            // Commands are created on first use, so any never read by a binding are still null and
            // are skipped.
            foreach (var command in new[] { _installCommand, _stopCommand, _continueCommand, _cancelCommand, _updateCommand, _openCommand, _uninstallCommand })
            {
                if (command != null)
                {
                    command.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion
    }
}
