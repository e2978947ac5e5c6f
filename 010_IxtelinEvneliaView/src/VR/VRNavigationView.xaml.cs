/*
 * Hosts the VR navigation frame. The constructor swaps the frame's view factory for GetView and
 * sends each page change to a detection module. Loaded and Unloaded tie the control to the
 * VMVRNavigation in DataContext. GetView only builds VR pages after Loaded has stored that view
 * model, and falls back to the frame's default otherwise. The state methods switch between the
 * frame, the initializing overlay and the error overlay.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.VR;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.ViewModel;

namespace Ixtelin.Evnelia.View.VR
{
    /// <summary>
    /// Interaction logic for VRNavigationView.xaml
    /// </summary>
    public partial class VRNavigationView : UserControl, IVRNavigationView
    {
        private VMVRNavigation _vm;
        public VRNavigationView()
        {
            InitializeComponent();
            // Registered before any navigation, so every page the frame shows goes through
            // GetView.
            Frame.OverrideGetView(GetView);
            Frame.PageChanged += Frame_PageChanged;
        }

        /// <summary>
        /// Exceptions are caught and logged here because one escaping an async void handler has no
        /// caller to observe it.
        /// </summary>
        private async void Frame_PageChanged(object sender, EventArgs e)
        {
            try
            {
                VMMainNavigation font_vmMainNavigation = ViewModelLocator.MainWindowVM.ActiveVM as VMMainNavigation;
                VMVRNavigation tail_vmNavigation = DataContext as VMVRNavigation;

                INavigationBarDetectModule detectMoudle = DCSService.GetDetectModule<INavigationBarDetectModule>();
                // Page changes are recorded only when the main window's active view model, this
                // control's view model and the module are all available.
                if (font_vmMainNavigation != null
                    && tail_vmNavigation != null
                    && detectMoudle != null)
                {
                    // Records the main navigation page together with the VR page, then writes the
                    // collected data to file.
                    detectMoudle.PageChanged(font_vmMainNavigation.CurrentPage, tail_vmNavigation.CurrentPage);

                    await detectMoudle.SerializeAvroDataToFileAync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VRNavigationView] Frame_PageChanged failed.\r\n{0}", ex));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept in a field so Unloaded and GetView use the instance seen at load, even if
            // DataContext changes later.
            _vm = DataContext as VMVRNavigation;
            if (_vm != null)
            {
                _vm.ViewLoad(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.ViewUnload();
            }
        }

        public object GetView(object target, object args)
        {
            // Before Loaded sets _vm, or for a target that is neither a VRNavigationType nor a
            // BaseViewModel, the frame's own lookup is used.
            if (_vm == null || (target is VRNavigationType == false && target is BaseViewModel == false))
            {
                return Frame.DefaultGetView(target);
            }

            IBaseViewModel retSource;
            if (target is BaseViewModel)
            {
                retSource = target as BaseViewModel;
            }
            else
            {
                // Just a VRNavigationType.
                retSource = _vm.GetNewPage((VRNavigationType) target);
            }
            // The navigation args become the search key; non-string args give null, and the list
            // is refreshed either way.
            if (retSource is VMAllVR)
            {
                (retSource as VMAllVR).SearchKey = args as string;
                (retSource as VMAllVR).RefreshCommand.Execute(null);
            }
            // Wrapping the model in a ContentPresenter lets WPF data templates pick the visual for
            // it.
            var ret = new ContentPresenter() { Content = retSource };
            return ret;
        }

        public void StateToInitializing()
        {
            Frame.IsEnabled = false;
            Frame.ContentVisibility = Visibility.Hidden;
            Error.Visibility = Visibility.Hidden;
            Initializing.Visibility = Visibility.Visible;
        }

        public void StateToInitialized()
        {
            Frame.IsEnabled = true;
            Frame.ContentVisibility = Visibility.Visible;
            Error.Visibility = Visibility.Hidden;
            Initializing.Visibility = Visibility.Hidden;
        }

        public void StateToInitializingFailed(string textKey)
        {
            Frame.IsEnabled = false;
            Frame.ContentVisibility = Visibility.Hidden;
            Error.Visibility = Visibility.Visible;
            Error.TextKey = textKey;
            Initializing.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sets the same visual state as StateToInitializingFailed.
        /// </summary>
        public void StateRegionFailed(string textKey)
        {
            Frame.IsEnabled = false;
            Frame.ContentVisibility = Visibility.Hidden;
            Error.Visibility = Visibility.Visible;
            Error.TextKey = textKey;
            Initializing.Visibility = Visibility.Hidden;
        }

        public void Refresh()
        {
            Frame.Refresh();
        }

        public void GoHome()
        {
            // When the AllVR page is already shown, it is refreshed instead of navigated to again.
            if (Frame.CurrentTarget is VRNavigationType && (VRNavigationType) Frame.CurrentTarget == VRNavigationType.AllVR)
            {
                Frame.Refresh();
                return;
            }

            Frame.GoTo(VRNavigationType.AllVR, null); 
        }
    }
}
