/*
 * Hosts the game store's page area: a strip of radio-button tabs (SettingNavigationHost) picks a
 * top-level page, and ContentHost shows the current page with slide transitions. Top-level
 * switches go through DoNavigation, which wraps a view model in a ContentControl and clears the
 * back stack. Nested pages arrive as GoToPage commands or messenger requests and are pushed onto
 * _contentStack, which BrowseBack and BackTo then pop. Messenger registrations are renewed on
 * Loaded and dropped on Unloaded. _vm is assigned only on Loaded, so any path that reaches
 * DoNavigation or NavigateToView needs the control loaded first. The state methods switch between
 * loading, error and normal display, and entering normal state opens the Latest page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Toolkit;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.Toolkit.Helper;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.Services.WindowsSystem;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class GameStoreNavigationView : UserControl, IGameStoreNavigationView
    {
        /// <summary>
        /// Back stack of earlier ContentHost contents: GoTo pushes, Back and BackTo pop, and
        /// DoNavigation or a null GoTo clears it, so history never spans two top-level pages.
        /// </summary>
        private readonly Stack<object> _contentStack = new Stack<object>();
        private readonly CommandBinding backCommand;

        private VMGameStoreNavigation _vm;

        public GameStoreNavigationView()
        {
            InitializeComponent();

            SetTransition(ContentHost);

            // BrowseBack runs Back; CanBack disables it while a modal window or dialog is shown.
            this.backCommand = new CommandBinding(NavigationCommands.BrowseBack, this.Back, this.CanBack);
            this.CommandBindings.Add(this.backCommand);

            // GoToPage is the route for nested content, including requests forwarded by
            // NavigateToView; CanGoTo always allows it.
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, this.GoTo, this.CanGoTo));

            Loaded += GameStoreNavigationView_Loaded;
            Unloaded += GameStoreNavigationView_Unloaded;

            // Registering in the constructor lets requests arrive before the first Loaded; Loaded
            // registers again after Unloaded has removed them.
            Ixtelin.WPF.Library.MVVM.Messaging.Messenger.Default.Register <GameStoreNavigationRequest>(this, "NavigateToViewToken", NavigateToView);
            Ixtelin.WPF.Library.MVVM.Messaging.Messenger.Default.Register<Object>(this, "GameStoreClientExRegionChanged", OnRegionChanged);
        }

        #region Logic method

        private void OnRegionChanged(object args) 
        {           
            var gameStoreVM = ViewModelLocator.GameStoreClientEx;
            
            // isRegionChanged bypasses DoNavigation's same-page guard, so Latest is rebuilt from a
            // fresh view model even when it is already showing.
            DoNavigation(GameStoreNavigationType.Latest, isRegionChanged: true);
            // Selects the first tab so the header matches the Latest page just shown.
            SettingNavigationHost.SelectedIndex = 0;
        }
        
        private void SetTransition(TransitionContentControl transitionContentControl)
        {
            // One slide offset, in device-independent pixels, shared by all four transitions so
            // that forward and inverse slides mirror each other.
            const double distance = 200;
            transitionContentControl.InTransition = TransitionContentControlTransitions.CreateSlideInTransition(transitionContentControl, distance);
            transitionContentControl.InverseInTransition = TransitionContentControlTransitions.CreateSlideInverseInTransition(transitionContentControl, distance);
            transitionContentControl.OutTransition = TransitionContentControlTransitions.CreateSlideOutTransition(transitionContentControl, distance);
            transitionContentControl.InverseOutTransition = TransitionContentControlTransitions.CreateSlideInverseOutTransition(transitionContentControl, distance);
        }

        /// <summary>
        /// Recommended, all-games and promotions targets check their header button and replace the
        /// page through DoNavigation. Every other target, including giveaways, goes through
        /// GoToPage and so lands on the back stack.
        /// </summary>
        public void NavigateToView(GameStoreNavigationRequest request)
        {
            // VMNotInterested and VMRecommendedMoreGames skip all type checks below and go
            // straight to GoToPage.
            bool isRealTarget = !(request.Target is VMNotInterested) && !(request.Target is VMRecommendedMoreGames);

            if(isRealTarget)
            {
                if(request.Target is VMRecommended)
                {
                    this.GetHeaderButton(GameStoreNavigationType.Recommended).IsChecked = true;
                    this.DoNavigation(GameStoreNavigationType.Recommended, defaultVM:request.Target as IBaseViewModel);
                    this._vm.CurrentPage = GameStoreNavigationType.Recommended;
                    return;
                }
                else if(request.Target.GetType().ToString() == typeof(VMAllGames).ToString())
                {
                    this.GetHeaderButton(GameStoreNavigationType.AllGames).IsChecked = true;
                    this.DoNavigation(GameStoreNavigationType.AllGames, defaultVM: request.Target as IBaseViewModel);
                    this._vm.CurrentPage = GameStoreNavigationType.AllGames;
                    return;
                }
                else if(request.Target is VMAllPromotions)
                {
                    // Already on Promotions, so no new page is built. With IsBack, Last() on a
                    // Stack returns the bottom (earliest pushed) entry, so every nested page is
                    // dropped at once. Example: stack [C, B, A] with C on top shows A and leaves
                    // the stack empty.
                    if (this._vm.CurrentPage != null && this._vm.CurrentPage.ToString() == GameStoreNavigationType.Promotions.ToString())
                    {
                        if (request.IsBack && this._contentStack.Count > 0)
                        {
                            var content = this._contentStack.Last();
                            this._contentStack.Clear();
                            this.SetContent(content, true);
                        }

                        return;
                    }
                    this.GetHeaderButton(GameStoreNavigationType.Promotions).IsChecked = true;
                    this.DoNavigation(GameStoreNavigationType.Promotions, defaultVM: request.Target as IBaseViewModel);
                    this._vm.CurrentPage = GameStoreNavigationType.Promotions;

                    return;
                }
                else if(request.Target is VMGiveAway)
                {
                    // A giveaway view model is wrapped in a GiveAwayView with the model as
                    // DataContext, so ContentHost receives a finished view instead of a view
                    // model.
                    request.Target = new GiveAwayView() { DataContext = request.Target };
                }
            }
            // Passing this as the target makes the GoToPage binding of this control handle the
            // request.
            NavigationCommands.GoToPage.Execute(request.Target, this);
        }
        #endregion

        #region Weird Navigation

        private void GameStoreNavigationView_Loaded(object sender, RoutedEventArgs e)
        {
            // One handler on the bubbling ButtonBase.ClickEvent catches clicks from every tab
            // button in the strip.
            SettingNavigationHost.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnRadioButtonClick));

            // Unregistering first keeps a single registration per message, both after the
            // constructor's registration and on later reloads.
            Ixtelin.WPF.Library.MVVM.Messaging.Messenger.Default.Unregister(this);
            Ixtelin.WPF.Library.MVVM.Messaging.Messenger.Default.Register<GameStoreNavigationRequest>(this, "NavigateToViewToken", NavigateToView);
            Ixtelin.WPF.Library.MVVM.Messaging.Messenger.Default.Register<Object>(this, "GameStoreClientExRegionChanged", OnRegionChanged);

            SettingNavigationHost.SelectedIndex = 0;
            // The DataContext must be a VMGameStoreNavigation, otherwise _vm is null and the next
            // line throws.
            _vm = DataContext as VMGameStoreNavigation;
            _vm.OnViewLoaded(this);         
        }

        private void GameStoreNavigationView_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
            SettingNavigationHost.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnRadioButtonClick));

            if (this._vm != null) {
                _vm.OnViewUnloaded();
            }
        }
        /// <summary>
        /// A click on the tab of the page already shown returns to that page's root: BackTo pops to
        /// the stack entry wrapping the matching view model type. A click on any other tab switches
        /// pages through DoNavigation.
        /// </summary>
        private void OnRadioButtonClick(object sender, RoutedEventArgs e)
        {
            var targetButton = e.Source as RadioButton;
            // The clicked element must be a RadioButton whose CommandParameter is a
            // GameStoreNavigationType, or this cast throws.
            GameStoreNavigationType? target = (GameStoreNavigationType)targetButton.CommandParameter;

            // Compares by ToString, so this matches when CurrentPage holds the same enum member
            // name.
            if (targetButton.CommandParameter.ToString() == this._vm.CurrentPage.ToString())
            {
                Type targetVMType = null;

                if (target != null)
                {
                    switch (target)
                    {
                        case GameStoreNavigationType.WishList:
                            targetVMType = typeof(VMWishlist);
                            break;
                        case GameStoreNavigationType.Latest:
                            targetVMType = typeof(VMLatest);
                            break;
                        case GameStoreNavigationType.Promotions:
                            targetVMType = typeof(VMAllPromotions);
                            break;
                        case GameStoreNavigationType.AllGames:
                            targetVMType = typeof(VMAllGames);
                            break;
                        case GameStoreNavigationType.Recommended:
                            targetVMType = typeof(VMRecommended);
                            break;
                    }
                }
                this.BackTo(targetVMType);
                return;
            }
            
            if (target != null)
                this.DoNavigation((GameStoreNavigationType)target);
        }

        /// <summary>
        /// Replaces the page with a top-level one and clears the back stack. The view model is
        /// defaultVM when given, otherwise a new one from _vm.GetNewPage. It is wrapped in a
        /// ContentControl, and ActiveVM is updated last.
        /// </summary>
        private void DoNavigation(GameStoreNavigationType navTarget, bool isRegionChanged = false, IBaseViewModel defaultVM = null)
        {
            if (!isRegionChanged)
            {
                // Returns early when the same page is already shown with content. Region changes
                // skip this guard.
                if (this._vm.CurrentPage != null && navTarget.ToString() == this._vm.CurrentPage.ToString() && this.ContentHost.Content != null)
                {
                    return;
                }
            }
            object currentContent;
            // ContentHost normally holds a ContentControl wrapper, so the view model inside it is
            // unwrapped for the slide comparison below.
            if(this.ContentHost.Content is ContentControl)
            {
                currentContent = ((ContentControl)this.ContentHost.Content).Content;
            }
            else
            {
                currentContent = this.ContentHost.Content;
            }

            object targetContent = null;
            IBaseViewModel targetVM = defaultVM;
            if(targetVM == null)
            {
                targetVM = this._vm.GetNewPage(navTarget);
            }

            targetContent = GeneralControl(targetVM);

            // A transition runs only when something is already showing.
            bool useTransition = currentContent != null, isDoInverseTransition = false;

            // Between two slide view models, Index sets the direction. Example: current Index 3
            // and target Index 1 give 1 < 3, so the slide is inverse; equal Index values turn the
            // transition off.
            if(targetVM is SlideBaseViewModel && currentContent is SlideBaseViewModel)
            {
                isDoInverseTransition = ((SlideBaseViewModel)targetVM).Index < ((SlideBaseViewModel)currentContent).Index;
                useTransition = !(((SlideBaseViewModel)targetVM).Index == ((SlideBaseViewModel)currentContent).Index);
            }

            SetContent(targetContent, isDoInverseTransition, useTransition);

            // Cleared after the new content is set, so pages nested under the previous top-level
            // page can't be popped back into this one.
            this._contentStack.Clear();

            _vm.ActiveVM = targetVM;
        }

        /// <summary>
        /// Every top-level page is shown inside a new ContentControl. BackTo, GoTo and the
        /// unwrapping in DoNavigation and SetContent all look for this wrapper.
        /// </summary>
        private ContentControl GeneralControl(object newVM)
        {
            ContentControl ctrl = new ContentControl() { Content = newVM };
            return ctrl;
        }
        
        private void GoTo(object sender, ExecutedRoutedEventArgs e)
        {
            GoTo(e.Parameter);
        }

        private void CanGoTo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Shows any content as a forward step and pushes the previous content onto the back stack.
        /// Null content clears the stack.
        /// </summary>
        private void GoTo(object content)
        {
            // Don't go to the current content
            var current = this.ContentHost.Content;
            var next = content;
            // Ignored when the old and new content are BaseViewModel instances of the same exact
            // type.
            if (current != null && next != null)
            {
                Type currType = current.GetType();
                Type newType = next.GetType();
                Type baseType = typeof(BaseViewModel);
                if (baseType.IsAssignableFrom(currType) && baseType.IsAssignableFrom(newType) && currType.Equals(newType))
                {
                    return;
                }
            }

            bool useTransition = current != null;
            var controlContent = current as ContentControl;
            // When leaving Latest, All Games or Wishlist for nested content, that page's header
            // button is checked again. The Checked handlers below then set SelectedIndex, so the
            // strip still marks the page the back stack leads to.
            if(controlContent != null && controlContent.Content != null)
            {
                RadioButton button = null;
                if (controlContent.Content.GetType() == typeof(VMLatest))
                {
                    button = this.GetHeaderButton(GameStoreNavigationType.Latest);
                }
                else if (controlContent.Content.GetType() == typeof(VMAllGames))
                {
                    button = this.GetHeaderButton(GameStoreNavigationType.AllGames);
                }
                else if(controlContent.Content.GetType() == typeof(VMWishlist))
                {
                    button = this.GetHeaderButton(GameStoreNavigationType.WishList);
                }

                if(button!=null)
                {
                    button.IsChecked = true;
                }
            }

            // Forward navigation always uses the non-inverse slide.
            this.SetContent(next, false, useTransition);

            if (next == null)
            {
                // Clear the stack when content == null
                this._contentStack.Clear();
            }
            else
            {
                // The reference check keeps the same object from being pushed onto itself.
                if(current!=null && current!=next)
                    this._contentStack.Push(current);
            }
        }

        /// <summary>
        /// Returns the first RadioButton in the strip whose CommandParameter equals the given enum
        /// value, or null if there is none.
        /// </summary>
        private RadioButton GetHeaderButton(GameStoreNavigationType type)
        {
            foreach (var item in this.SettingNavigationHost.Items)
            {
                if(item is RadioButton)
                {
                    RadioButton button = item as RadioButton;
                    if(button.CommandParameter is GameStoreNavigationType && 
                        (((GameStoreNavigationType)(button.CommandParameter)) == type))
                    {
                        return button;
                    }                
                }
            }
            return null;
        }

        private void Back(object sender, ExecutedRoutedEventArgs e)
        {
            this.Back();
        }

        /// <summary>
        /// With no main window view model, CanExecute keeps its default false and back stays
        /// disabled.
        /// </summary>
        private void CanBack(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModelLocator.MainWindowVM == null)
            {
                return;
            }
            var isShowModal = ViewModelLocator.MainWindowVM.IsShowModalWindow || ViewModelLocator.MainWindowVM.IsShowDialogWnd;
            e.CanExecute = !isShowModal;    
        }

        /// <summary>
        /// Pops one entry and shows it with the inverse slide. An empty stack does nothing.
        /// </summary>
        private void Back()
        {
            if (this._contentStack.Count <= 0)
            {
                return;
            }

            var content = this._contentStack.Pop();
            this.SetContent(content, true);
        }

        /// <summary>
        /// With an empty stack, the current page is already a root, so the locator's shared view
        /// model is shown in a fresh wrapper without animation; types not listed here change
        /// nothing. Otherwise entries are popped until one wraps the target type, and that entry is
        /// shown sliding back. Entries above it are discarded, and if none matches, the stack ends
        /// empty with the content unchanged.
        /// </summary>
        private void BackTo(Type targetVMType)
        {
            if(_contentStack.Count == 0)
            {
                if(targetVMType == typeof(VMAllGames))
                {
                    this.SetContent(GeneralControl(ViewModelLocator.GameStoreAllGamesVM), false, false);
                }else if(targetVMType == typeof(VMWishlist))
                {
                    this.SetContent(GeneralControl(ViewModelLocator.GameStoreWishListVM), false, false);
                }else if(targetVMType == typeof(VMRecommended))
                {
                    this.SetContent(GeneralControl(ViewModelLocator.GameStoreRecommendedVM), false, false);
                }else if(targetVMType == typeof(VMAllPromotions))
                {
                    this.SetContent(GeneralControl(ViewModelLocator.GameStoreAllPromotionsVM), false, false);
                }
                return;
            }
            while (_contentStack.Count > 0)
            {
                var content = this._contentStack.Pop();
                ContentControl model = content as ContentControl;
                if (model!=null && model.Content!=null && model.Content.GetType() == targetVMType)
                {
                    this.SetContent(content, true);
                    return;
                }
            }          
        }

        private void SetContent(object content, bool isDoInverseTransition, bool isUseTransition=true)
        {
            object currentContent;
            if (this.ContentHost.Content is ContentControl)
            {
                currentContent = ((ContentControl)this.ContentHost.Content).Content;
            }
            else
            {
                currentContent = this.ContentHost.Content;              
            }

            // The transition flags are set before Content, because the Content assignment is what
            // starts the change.
            this.ContentHost.IsUseTransition = isUseTransition;
            this.ContentHost.IsInverse = isDoInverseTransition;
            this.ContentHost.Content = content;

            // When the content is already a visual element, a GameStoreView inside it is notified
            // with no previous view.
            if(content is FrameworkElement)
            {
                var gameStoreView = VisualTreeHelperEx.FindChildren<GameStoreView>(content as FrameworkElement);
                if(gameStoreView != null)
                    gameStoreView.OnNavigatedTo(null);
            }
        }
        /// <summary>
        /// Hides the outgoing page's "scrollViewer" scrollbar during the transition;
        /// ContentHost_ContentTransitionCompleted sets it back to Auto on the new page.
        /// </summary>
        private void ContentHost_ContentChanging(object sender, TransitionContentChangingArgs e)
        {
            if (e.OldVisualRoot != null)
            {
                var scrollViewer = VisualUtilities.FindInVisualTree<ScrollViewer>(e.OldVisualRoot, (m) => m.Name == "scrollViewer");
                if (scrollViewer != null)
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }

        /// <summary>
        /// After the slide finishes, the GameStoreView at the new root, or found below it, is told
        /// which visual root it replaced.
        /// </summary>
        private void ContentHost_ContentTransitionCompleted(object sender, TransitionContentChangedArgs e)
        {
            if (e.NewVisualRoot != null)
            {
                FrameworkElement view = e.NewVisualRoot as FrameworkElement;
                if(view is GameStoreView)
                {
                    (view as GameStoreView).OnNavigatedTo(e.OldVisualRoot as FrameworkElement);
                }
                else
                {
                    var gameStoreView = VisualTreeHelperEx.FindChildren<GameStoreView>(view);
                    if (gameStoreView != null)
                        gameStoreView.OnNavigatedTo(e.OldVisualRoot as FrameworkElement);
                }
              
                var scrollViewer = VisualUtilities.FindInVisualTree<ScrollViewer>(e.NewVisualRoot, (m) => m.Name == "scrollViewer");
                if (scrollViewer != null)
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
        }

        #endregion

        #region Back/Go To

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Launches the URL through the shell, and any failure to start it is ignored.
                System.Diagnostics.Process.Start("http://forums.example/");
            }
            catch(Exception)
            {

            }
        }


        #endregion

        #region Header button events

        /// <summary>
        /// Each Checked handler maps a header button to a fixed strip index: Latest 0, Promotions
        /// 1, All Games 2, Recommended 3, Wishlist 4.
        /// </summary>
        private void OnLastestButtonChecked(object sender, RoutedEventArgs e)
        {
            this.SettingNavigationHost.SelectedIndex = 0;
        }
        
        private void OnPromotionsButtonChecked(object sender, RoutedEventArgs e)
        {
            this.SettingNavigationHost.SelectedIndex = 1;
        }

        private void OnAllGamesButtonChecked(object sender, RoutedEventArgs e)
        {
            this.SettingNavigationHost.SelectedIndex = 2;
        }

        private void OnRecommendedButtonChecked(object sender, RoutedEventArgs e)
        {
            this.SettingNavigationHost.SelectedIndex = 3;
        }

        private void OnWishlistButtonChecked(object sender, RoutedEventArgs e)
        {
            this.SettingNavigationHost.SelectedIndex = 4;
        }

        #endregion

        #region State

        /// <summary>
        /// NotInitialized shows the same loading display as Initializing.
        /// </summary>
        public void StateToNotInitialized()
        {
            StateToInitializing();
        }

        /// <summary>
        /// Disables the tabs and hides the page behind the loading animation until StateToNormal or
        /// StateToError.
        /// </summary>
        public void StateToInitializing()
        {
            this.NavigationPanel.IsEnabled = false;
            this.ContentHost.Opacity = 0;
            this.InitAnimation.Visibility = Visibility.Visible;
            this.ErrorTextBlock.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Calling this again while Latest is already shown leaves the page as it is, because of
        /// DoNavigation's same-page guard.
        /// </summary>
        public void StateToNormal()
        {
            this.NavigationPanel.IsEnabled = true;
            this.ContentHost.Opacity = 1;
            this.InitAnimation.Visibility = Visibility.Collapsed;
            this.ErrorTextBlock.Visibility = Visibility.Collapsed;

            GameStoreNavigationType target = GameStoreNavigationType.Latest;
            this.DoNavigation(target);
        }

        /// <summary>
        /// Hides both content and loading animation and shows only the message, with the tabs
        /// disabled.
        /// </summary>
        public void StateToError(string message)
        {
            this.NavigationPanel.IsEnabled = false;
            this.ContentHost.Opacity = 0;
            this.InitAnimation.Visibility = Visibility.Collapsed;
            this.ErrorTextBlock.Text = message;
            this.ErrorTextBlock.Visibility = Visibility.Visible;
        }

        #endregion
    }

    /// <summary>
    /// Base for store pages that want a callback once shown. oldView is the replaced visual root,
    /// or null when SetContent sends the call directly.
    /// </summary>
    public class GameStoreView : UserControl
    {
        public virtual void OnNavigatedTo(FrameworkElement oldView)
        {
            
        }
    }
}
