/*
 * Runs the VR section's shell. When the view loads, InitializeAsync brings up whichever local and
 * remote halves of the VR service are still not initialized, then moves the view to the
 * initialized, failed or region-failed state. GetNewPage maps each navigation type to a page view
 * model and records it as CurrentPage. Separately, product-open messages sent on the VR service's
 * token start the product's launcher as a new process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    /// <summary>
    /// The VR section: initialises the VR service (local libraries, then the store) when its view loads, switches the
    /// view's states and hands the frame the page of each VRNavigationType; starts the products the service opens.
    /// </summary>
    public class VMVRNavigation : BaseViewModel
    {
        private IVRNavigationView _view;
        private bool _initializing = false;

        public VMVRNavigation()
        {
            // Registered for the lifetime of this instance; only messages carrying the
            // open-product token reach OnOpenProduct.
            Messenger.Default.Register<GenericMessage<VRProductWrapper>>(this, VRServiceMessageTokens.OpenProductMessageToken, OnOpenProduct);
        }

        private void OnOpenProduct(GenericMessage<VRProductWrapper> msg)
        {
            var wrapper = msg.Content;
            try
            {
                var launcherPath = wrapper.LauncherPath;
                // A null launch parameter becomes an empty argument string, and the working
                // directory is the launcher's own folder, so its relative paths resolve there. Any
                // failure, such as a missing file, is logged and nothing else happens.
                Process.Start(new ProcessStartInfo(launcherPath, wrapper.Model.Package.LaunchParameter ?? string.Empty)
                {
                    WorkingDirectory = Path.GetDirectoryName(launcherPath)
                });
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [VMVRNavigation] Open product failed: {0}", ex));
            }
        }

        public const string CurrentPagePropertyName = "CurrentPage";
        private VRNavigationType _currentPage = VRNavigationType.AllVR;
        public VRNavigationType CurrentPage
        {
            get
            {
                return _currentPage;
            }
            private set
            {
                if (_currentPage == value)
                {
                    return;
                }
                _currentPage = value;
                RaisePropertyChanged(CurrentPagePropertyName);
            }
        }

        public IBaseViewModel GetNewPage(VRNavigationType type)
        {
            // Set before the page is chosen, so an unlisted type is recorded as itself while the
            // frame gets the All VR page.
            CurrentPage = type;
            switch (type)
            {
                case VRNavigationType.Featured:
                    return ViewModelLocator.FeaturedVM;
                case VRNavigationType.MyDevices:
                    return ViewModelLocator.MyDevicesVM;
                case VRNavigationType.Guide:
                    // A fresh guide each time, whereas the other pages are shared instances from
                    // the locator.
                    return new VMGuide();
                default:
                    return ViewModelLocator.AllVRVM;
            }
        }

        public async void ViewLoad(IVRNavigationView view)
        {
            _view = view;
            await InitializeAsync();
        }

        public void ViewUnload()
        {
            _view = null;
        }

        private async Task InitializeAsync()
        {
            // Captured once, so the state calls after the awaits still reach this view even if
            // ViewUnload clears the field meanwhile.
            var view = _view;
            // The flag stops a second load from starting another initialization while one is still
            // awaiting.
            if (view == null || _initializing)
            {
                return;
            }

            var service = VRService.Default;
            if (service.LocalStatus == VRServiceStatuses.Initialized && service.RemoteStatus == VRServiceStatuses.Initialized)
            {
                view.StateToInitialized();
                view.GoHome();
                return;
            }

            _initializing = true;
            view.StateToInitializing();
            try
            {
                // Only the NotInitialized status triggers a call; any other status of a half skips
                // its init.
                if (service.LocalStatus == VRServiceStatuses.NotInitialized)
                {
                    await service.LocalInitAsync();
                }
                if (service.RemoteStatus == VRServiceStatuses.NotInitialized)
                {
                    await service.RemoteInitAsync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [VMVRNavigation] Initialize failed: {0}", ex));
                view.StateToInitializingFailed("VR_FailedToInitialize");
                return;
            }
            finally
            {
                // Cleared before the region check, which needs no guard because it does not await.
                _initializing = false;
            }

            // Both halves can initialize and the section still stops here when the service has no
            // current region.
            if (service.CurrentRegion == null)
            {
                view.StateRegionFailed("VR_RegionNotSupported");
                return;
            }
            view.StateToInitialized();
            view.GoHome();
        }
    }
}
