/*
 * Hosts a web browser for sweepstake enrollment, with a VMEnrollSweepstake as data context. Two
 * dependency properties track the browser's first load and any later navigation. Any change to
 * either re-runs AjustWebVisual, which swaps the live browser for a snapshot image while a page is
 * in flight and restores it afterwards. Loading registers messenger handlers and asks the view
 * model for its first page. Unloading unregisters them and requests a sweepstake state refresh.
 * Messages then drive browser navigation or a jump to the save-games page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Ixtelin.Evnelia.Toolkit.Helper;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.View.Utilities
{
    /// <summary>
    /// EnrollSweepstakeView.xaml 的交互逻辑
    /// </summary>
    public partial class EnrollSweepstakeView : UserControl
    {
        #region Properties

        /// <summary>
        /// Defaults to true, so the control starts in the loading state and stays on the snapshot
        /// path until the first Navigated event clears it.
        /// </summary>
        public static readonly DependencyProperty IsWebLoadingProperty =
            DependencyProperty.Register("IsWebLoading", typeof(bool), typeof(EnrollSweepstakeView),
            new PropertyMetadata(true, OnIsWebLoadingChanged));
        public bool IsWebLoading
        {
            get { return (bool)GetValue(IsWebLoadingProperty); }
            private set { SetValue(IsWebLoadingProperty, value); }
        }

        static void OnIsWebLoadingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TryEnrollSweepstakesView(obj, (vw) => vw.AjustWebVisual());
        }

        /// <summary>
        /// Starts false and is set true only by a navigation that begins after the first load has
        /// finished.
        /// </summary>
        private static readonly DependencyProperty IsWebProcessingProperty =
            DependencyProperty.Register("IsWebProcessing", typeof(bool), typeof(EnrollSweepstakeView),
            new PropertyMetadata(false, OnIsWebProcessingChanged));
        public bool IsWebProcessing
        {
            get { return (bool)GetValue(IsWebProcessingProperty); }
            private set { SetValue(IsWebProcessingProperty, value); }
        }

        static void OnIsWebProcessingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TryEnrollSweepstakesView(obj, (vm) => vm.AjustWebVisual());
        }
        #endregion

        /// <summary>
        /// Because IsWebLoading starts true, the AjustWebVisual call at the end hides the browser
        /// and shows the mirror image, without capturing one, since the browser is not loaded yet.
        /// </summary>
        public EnrollSweepstakeView()
        {
            this.InitializeComponent();

            this.Loaded += OnEnrollSweepstakesViewLoaded;
            this.Unloaded += OnEnrollSweepstakesViewUnloaded;

            this.DataContextChanged += OnEnrollSweepstakesViewDataContextChanged;

            this.WebControl.ObjectForScripting = new VMEnrollSweepstake.ScriptingObject();

            this.WebControl.Navigating += OnWebControlNavigating;
            this.WebControl.Navigated += OnWebControlNavigated;
            AjustWebVisual();
        }
        /// <summary>
        /// Registration is undone on every unload, so a control that is unloaded and loaded again
        /// re-registers and asks for the first page again.
        /// </summary>
        private void OnEnrollSweepstakesViewLoaded(object sender, RoutedEventArgs e)
        {
            RegisterMessage();

            TryVM((vm) => vm.GetFirstPage());
        }
        
        private void OnEnrollSweepstakesViewUnloaded(object sender, RoutedEventArgs e)
        {
            UnregisterMessage();

            TryVM((vm) => ReleaseWithVM(vm));

            Services.Utilities.SweepstakeService.Default.RefreshSweepstakeStateAsync();
        }

        /// <summary>
        /// The old view model is released before the new one is set up; InitWithVM fetches the
        /// first page only if the control is already loaded, otherwise the Loaded handler does it.
        /// </summary>
        private void OnEnrollSweepstakesViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TryVM(e.OldValue, ReleaseWithVM);
            TryVM(e.NewValue, InitWithVM);
        }

        private void OnWebControlNavigated(object sender, NavigationEventArgs e)
        {
            // Each setter runs only when its flag is true, so the change callback fires only on a
            // real change.
            if (this.IsWebLoading)
            {
                this.IsWebLoading = false;
            }

            if (this.IsWebProcessing)
            {
                this.IsWebProcessing = false;
            }
        }

        private void OnWebControlNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Example: during the first load IsWebLoading is true, so Navigating changes nothing
            // and Navigated clears it; a later link click finds both flags false, sets
            // IsWebProcessing, and the snapshot shows until Navigated.
            if (!this.IsWebProcessing && !this.IsWebLoading)
            {
                this.IsWebProcessing = true;
            }
        }

        private void AjustWebVisual()
        {
            // 若需要隐藏浏览器控件时会出现空白，可改为显示 web 控件的临时截图
            if (this.IsWebLoading || this.IsWebProcessing)
            {
                ShowWebScreenshot();
            }
            else
            {
                HideWebScreenshot();
            }
        }

        private void ShowWebScreenshot()
        {
            // An already hidden browser means a snapshot is showing, so it is kept rather than
            // captured from the hidden control.
            if (this.WebControl.Visibility != Visibility.Visible) { return; }

            // The image is captured only when the browser is loaded; otherwise the mirror keeps
            // its previous source.
            if (this.WebControl.IsLoaded)
            {
                // 截取并显示当前浏览器的截图
                var source = BitmapBitmapSource.TakeVisualPhoto(this.WebControl);
                this.WebControlMirrorImage.Source = source;
            }
            this.WebControlMirrorImage.Visibility = Visibility.Visible;
            this.WebControl.Visibility = Visibility.Hidden;
        }

        private void HideWebScreenshot()
        {
            if (this.WebControl.Visibility == Visibility.Visible) { return; }
            
            this.WebControl.Visibility = Visibility.Visible;
            this.WebControlMirrorImage.Visibility = Visibility.Collapsed;
        }

        #region Messenger
        private void RegisterMessage()
        {
            // Both handlers are registered with this control as recipient, so the single
            // Unregister(this) removes them together.
            Messenger.Default.Register<MessageBase>(this, VMEnrollSweepstake.ScriptingObject.NavigateToSaveGamesMessageToken, (msg) =>
            {
                // web 控件请求跳转金会推给用户
                NavigateToSaveGamesPage();

            });
            Messenger.Default.Register<GenericMessage<Uri>>(this, VMEnrollSweepstake.WebNavigationMessageToken, (msg) =>
            {
                // 绑定请求要求浏览器跳转金会推给用户
                WebNavigate(msg.Content);
            });
        }

        private void UnregisterMessage()
        {
            Messenger.Default.Unregister(this);
        }
        #endregion
        #region WebBrowser

        private void WebNavigate(Uri url)
        {
            // Navigation errors are logged and swallowed, leaving the browser on its current page.
            try
            {
                this.WebControl.Navigate(url);
            }
            catch (Exception e)
            {
                Services.UtilityHelper.PrintLog(string.Format("Error {0}", e));
            }
        }

        private void NavigateToSaveGamesPage()
        {
            // The view model is closed first; the save-games page is selected before navigating to
            // Utilities so that the navigation lands on it.
            this.TryVM((vm) => vm.Close());
            
            var sysVM = ViewModelLocator.MainWindowVM.ActiveVM as VMMainNavigation;
            sysVM.UtilitiesNavigationVM.CurrentPage = Model.System.UtilitiesNavigationType.SaveGames;
            sysVM.NavigateTo(Model.System.MainNavigationType.Utilities);
        }

        #endregion
        #region VM
        private void InitWithVM(VMEnrollSweepstake vm)
        {
            if (this.IsLoaded)
            {
                vm.GetFirstPage();
            }
        }

        private void ReleaseWithVM(VMEnrollSweepstake vm)
        {
        }

        private void TryVM(Action<VMEnrollSweepstake> action)
        {
            TryVM(this.DataContext, action);
        }

        private void TrySelfVM(object vm, Action<VMEnrollSweepstake> action)
        {
            if (this.DataContext == vm)
            {
                TryVM(vm, action);
            }
        }

        /// <summary>
        /// Any data context that is not a VMEnrollSweepstake, including null, is ignored silently.
        /// </summary>
        private static void TryVM(object vm, Action<VMEnrollSweepstake> action)
        {
            if (vm is VMEnrollSweepstake && action != null)
            {
                action(vm as VMEnrollSweepstake);
            }
        }

        /// <summary>
        /// Used by the static dependency-property callbacks, which receive the owning control as
        /// obj.
        /// </summary>
        static void TryEnrollSweepstakesView(object obj, Action<EnrollSweepstakeView> action)
        {
            var view = obj as EnrollSweepstakeView;
            if (obj != null && action != null)
            {
                action(view);
            }
        }
        #endregion
    }
}
