/*
 * Hosts navigable content in a Selector: each header item is a VMFFrameItem whose Content is a
 * target, and selecting an item, the GoToPage command or a GoTo call turns that target into a view
 * shown in the templated TransitionContentControl. Views come from the function given to
 * OverrideGetView or from DefaultGetView, and targets that opt in through IViewCache reuse a
 * stored view. Going to a non-root target pushes the outgoing target and view on a back stack,
 * going to a header item's target clears it, and Back and BackTo pop it. Two flags stop selection
 * changes and navigation from re-triggering each other, and no content appears until
 * OnApplyTemplate has found PART_ContentHost.
 */
using Ixtelin.WPF.Library.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// The template must supply a TransitionContentControl under this name; OnApplyTemplate looks
    /// it up, and the command handlers do nothing while it is missing.
    /// </summary>
    [TemplatePart(Name = PART_ContentHostName)]
    public class VMFFrame : Selector
    {
        #region Constants
        public const string PART_ContentHostName = "PART_ContentHost";
        #endregion

        #region DependencyProperty
        /// <summary>
        /// When true, clicking the header item that is already selected either returns to its
        /// target or refreshes it (see OnHeaderItemClicked); at the default false such clicks do
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty ClickRefreshEnabledProperty = DependencyProperty.Register(
            nameof(ClickRefreshEnabled),
            typeof(bool),
            typeof(VMFFrame),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ContentVisibilityProperty = DependencyProperty.Register(
            nameof(ContentVisibility),
            typeof(Visibility),
            typeof(VMFFrame),
            new PropertyMetadata(Visibility.Visible));
        #endregion

        #region Fields
        /// <summary>
        /// 浏览历史记录
        /// </summary>
        private Stack<VMFFrameBrowseRecord> _history = new Stack<VMFFrameBrowseRecord>();

        /// <summary>
        /// 当前视图
        /// </summary>
        private object _currentView;

        /// <summary>
        /// 当前目标
        /// </summary>
        private object _currentTarget;

        /// <summary>
        /// 视图缓存
        /// </summary>
        private List<VMFFrameViewCache> _viewCache = new List<VMFFrameViewCache>();

        /// <summary>
        /// 外部指定的Target到View的映射函数
        /// </summary>
        private Func<object, object, object> _getViewFunc;

        // 用于控制选择导航条项引起的Header和Content更新
        private bool _isNavigationBySelection = false;

        // 用于控制Navigation引起的Header和Content更新
        private bool _isSelectionByNavigation = false;
        #endregion


        #region Fields - PART
        /// <summary>
        /// Null until OnApplyTemplate finds the part; while it is null, InnerNavigate still updates
        /// CurrentTarget and CurrentView but shows nothing, and RecordInHistory records nothing.
        /// </summary>
        private TransitionContentControl PART_ContentHost;
        #endregion


        #region Construct
        /// <summary>
        /// Points the default style key at this type, so the style for VMFFrame rather than
        /// Selector's supplies the template with PART_ContentHost.
        /// </summary>
        static VMFFrame()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VMFFrame), new FrameworkPropertyMetadata(typeof(VMFFrame)));
        }

        /// <summary>
        /// Routed NavigationCommands raised by elements inside the frame's content bubble up to
        /// these bindings; the handlers check the template part and the history themselves before
        /// acting.
        /// </summary>
        public VMFFrame()
        {
            #region 维护丰富的默认命令绑定
            // 转到指定NavigateTarget
            CommandBindings.Add(new CommandBinding(
                NavigationCommands.GoToPage,
                GoToPage));

            // 浏览回退
            CommandBindings.Add(new CommandBinding(
                NavigationCommands.BrowseBack,
                BrowseBack));
            #endregion
        }
        #endregion

        #region Properties
        public bool ClickRefreshEnabled
        {
            get { return (bool)GetValue(ClickRefreshEnabledProperty); }
            set { SetValue(ClickRefreshEnabledProperty, value); }
        }

        public Visibility ContentVisibility
        {
            get { return (Visibility)GetValue(ContentVisibilityProperty); }
            set { SetValue(ContentVisibilityProperty, value); }
        }

        /// <summary>
        /// 获取当前目标
        /// </summary>
        public object CurrentTarget => _currentTarget;

        /// <summary>
        /// 获取当前视图
        /// </summary>
        public object CurrentView => _currentView;
        #endregion


        #region Command Hanlder
        /// <summary>
        /// Accepts a VMFFrameNavigationArgs, whose Target and Args are unpacked, or any other
        /// parameter, which becomes the target with null args; a null parameter therefore navigates
        /// to a null target and shows empty content.
        /// </summary>
        private void GoToPage(object sender, ExecutedRoutedEventArgs e)
        {
            if (PART_ContentHost == null)
            {
                return;
            }

            object target = null;
            object args = null;
            if (e.Parameter is VMFFrameNavigationArgs)
            {
                var navigationArgs = e.Parameter as VMFFrameNavigationArgs;
                target = navigationArgs.Target;
                args = navigationArgs.Args;
            }
            else
            {
                target = e.Parameter;
            }
            GoTo(target, args);
        }

        private bool CanGoToPage(object sender, CanExecuteRoutedEventArgs e)
        {
            return PART_ContentHost != null;
        }

        /// <summary>
        /// A parameter that is found in the history jumps back to that entry and discards the newer
        /// ones; a null or unknown parameter steps back once; an empty history does nothing.
        /// </summary>
        private void BrowseBack(object sender, ExecutedRoutedEventArgs e)
        {
            if (PART_ContentHost == null || !IsHistoryHasItems())
            {
                return;
            }

            object target = e.Parameter;
            if (target != null && IsInHistory(target))
            {
                BackTo(target);
            }
            else
            {
                Back();
            }
        }

        private bool CanBrowseBack(object sender, CanExecuteRoutedEventArgs e)
        {
            return PART_ContentHost != null && IsHistoryHasItems();
        }
        #endregion

        #region Refresh Handler
        private void Refresh(object sender, ExecutedRoutedEventArgs e)
        {
            if (PART_ContentHost == null || _currentTarget == null)
            {
                return;
            }

            Refresh();
        }

        private bool CanRefresh(object sender, CanExecuteRoutedEventArgs e)
        {
            return PART_ContentHost != null && _currentTarget != null;
        }
        #endregion


        #region Event
        /// <summary>
        /// 导航完成后发生
        /// </summary>
        public event EventHandler<EventArgs> PageChanged;

        /// <summary>
        /// Raised by GoTo, Back and BackTo after InnerNavigate; Refresh and a GoTo to the target
        /// already shown do not raise it.
        /// </summary>
        private void OnPageChanged()
        {
            var handler = PageChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion


        #region Public Memobers
        /// <summary>
        /// 重写外部Target到View的映射规则
        /// </summary>
        /// <param name="getViewFunc">指定的映射函数,参数分别为target和args</param>
        public void OverrideGetView(Func<object, object, object> getViewFunc)
        {
            // Replaces DefaultGetView for every later GetView call, and null restores the default;
            // the function receives the target and the args given to GoTo, which are null on
            // Refresh.
            _getViewFunc = getViewFunc;
        }

        /// <summary>
        /// 默认的Target映射规则
        /// </summary>
        public object DefaultGetView(object target)
        {
            // View的默认规则
            if (target is Visual || target is ContentElement)
            {
                // Elements are shown directly, so the target itself is the view.
                return target;
            }

            // 如果既不是View也不是ContentElement,直接绑定到View的Content属性上
            var contentPrenter = new ContentPresenter();
            // Any other object, such as a view model, is wrapped in a new ContentPresenter on
            // every call, and its appearance comes from a DataTemplate found for its type.
            contentPrenter.Content = target;
            return contentPrenter;
        }

        /// <summary>
        /// 导航刷新,命令行
        /// </summary>
        public void Refresh()
        {
            // A target that implements IViewRefresh refreshes itself and keeps its view; otherwise
            // GetView runs again without the original args, and the new view replaces both the
            // cached entry and the displayed view, with no transition and no PageChanged.
            var target = _currentTarget;

            if (target == null)
            {
                return;
            }

            // 判断当前目标是否实现IViewRefresh接口
            if (target is IViewRefresh)
            {
                (target as IViewRefresh).Refresh();
                return;
            }

            // 由于浏览器的导航行为是激活该过程,所以此处重新获取视图
            var view = GetView(target);

            if (IsNeedCacheView(target))
            {
                CacheView(target, view);
            }

            // When the target is its own view, that element is already displayed, so setting it
            // again would change nothing.
            if (view == target)
            {
                return;
            }

            // Both flags false: the content is swapped in place without a slide.
            InnerNavigate(target, view, false, false);
        }

        /// <summary>
        /// 导航至指定目标
        /// </summary>
        /// <param name="target"></param>
        /// <param name="args"></param>
        public void GoTo(object target, object args = null)
        {
            // 判断是否是同一个导航目标
            var fromTarget = _currentTarget;
            // Navigating to the current target is ignored entirely: no history entry, no view
            // lookup, no PageChanged. Value types compare with Equals and all other types by
            // reference (see IsSameTarget).
            if (IsSameTarget(fromTarget, target))
            {
                return;
            }

            // 根节点视图清空历史记录,否则添加当前视图之历史记录
            if (IsRootTarget(target))
            {
                // Header-item targets act as roots, so going to one drops all history and Back
                // never crosses from one header item to another.
                ClearHistory();
            }
            else
            {
                // Pushes the outgoing target with the view currently in the host before the
                // switch; nothing is pushed while no target is shown.
                RecordInHistory();
            }

            // 判断过渡类型
            bool isUseTransition = fromTarget != null && target != null;
            // Slides only between two non-null targets. The slide runs forward for non-root
            // targets and for header items at the same or a higher index than the current one;
            // going from item 2 to item 0 slides inverse.
            bool isGoToTransition = IsGoToTransition(target);

            // 获取视图
            object view = null;
            var isNeedCache = IsNeedCacheView(target);

            // 从缓存取View
            if (isNeedCache)
            {
                // A cached view is reused only when the target's IsCacheView is true, and on a hit
                // the args are not passed anywhere.
                view = GetViewCache(target)?.View;
            }

            // 缓存未命中则根据Target获取View
            if (view == null)
            {
                // A null target gets a null view without calling GetView.
                view = target != null ? GetView(target, args) : null;

                // 如果需要缓存则缓存View
                if (isNeedCache)
                {
                    // isNeedCache implies a non-null target, so CacheView's null check cannot fire
                    // here; a null view removes any existing entry.
                    CacheView(target, view);
                }
            }

            // 更新视图
            InnerNavigate(target, view, isUseTransition, isGoToTransition);

            // 发生导航完成事件
            OnPageChanged();
        }

        /// <summary>
        /// 后退
        /// </summary>
        public void Back()
        {
            // Restores the stored view instance rather than resolving the target again, and always
            // slides inverse; the popped record is discarded, so there is no forward history.
            if (!_history.Any())
            {
                return;
            }

            // 取出上一条浏览记录
            var record = _history.Pop();

            // 其它业务处理
            InnerNavigate(record.Target, record.View, true, false);

            // 发生导航完成事件
            OnPageChanged();
        }

        public void BackTo(object target)
        {
            // The stack enumerates from the top, so with duplicate targets the most recent entry
            // matches. The match and every entry above it are popped: with history A, B, C (C on
            // top), BackTo(B) pops C and then B, leaving A.
            var item = _history
                .FirstOrDefault(p => IsSameTarget(p.Target, target));
            if (item == null)
            {
                // Callers in this class check IsInHistory first, so the throw only reaches outside
                // callers passing an absent target.
                throw new InvalidOperationException("target not in history");
            }

            while (_history.Pop() != item) ;

            // 还原视图
            InnerNavigate(item.Target, item.View, true, false);

            // 发生导航完成事件
            OnPageChanged();
        }

        public bool IsInHistory(object target)
        {
            return _history.Any(p => IsSameTarget(p.Target, target));
        }

        /// <summary>
        /// Header显示项被点击后处理
        /// </summary>
        /// <param name="headerItem"></param>
        public void OnHeaderItemClicked(VMFFrameHeaderItem headerItem)
        {
            // Clicking a different item only changes SelectedItem, and navigation then follows
            // through OnSelectionChanged. Re-clicking the selected item acts only when
            // ClickRefreshEnabled is true: from a sub page it returns to the item's target, with
            // BackTo if that target is still in history and otherwise with GoTo; if the item's
            // target is already shown, it refreshes.
            var item = headerItem.DataContext as VMFFrameItem;

            if (item != SelectedItem)
            {
                SelectedItem = item;
            }
            else if (ClickRefreshEnabled)
            {
                if (!IsSameTarget(_currentTarget, item.Content))
                {
                    if (IsInHistory(item.Content))
                    {
                        BackTo(item.Content);
                    }
                    else
                    {
                        GoTo(item.Content);
                    }
                }
                else
                {
                    Refresh();
                }
            }
        }
        #endregion


        #region Override Memobers
        /// <summary>
        /// Returning null exposes no UI Automation peer for the frame.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // 不需要实现
            return null;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PART_ContentHost = GetTemplateChild(PART_ContentHostName) as TransitionContentControl;

            if (PART_ContentHost != null)
            {
                // The same value 200 is passed to all four factories, so forward and inverse
                // slides match.
                SetTransition(PART_ContentHost);

                // A header item selected before the template existed is shown now; the flag stops
                // InnerNavigate from setting SelectedItem back during this GoTo.
                if (_currentTarget == null && SelectedItem is VMFFrameItem selectedItem)
                {
                    _isNavigationBySelection = true;
                    GoTo(selectedItem.Content);
                    _isNavigationBySelection = false;
                }
            }
        }

        private void SetTransition(TransitionContentControl transitionContentControl)
        {
            double transitionValue = 200;

            transitionContentControl.InTransition = TransitionContentControlTransitions.CreateSlideInTransition(transitionContentControl, transitionValue);
            transitionContentControl.InverseInTransition = TransitionContentControlTransitions.CreateSlideInverseInTransition(transitionContentControl, transitionValue);
            transitionContentControl.OutTransition = TransitionContentControlTransitions.CreateSlideOutTransition(transitionContentControl, transitionValue);
            transitionContentControl.InverseOutTransition = TransitionContentControlTransitions.CreateSlideInverseOutTransition(transitionContentControl, transitionValue);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Syncs IsSelected on the header containers by hand, using only the first removed item
            // and the first added item.
            if (e.RemovedItems.Count > 0)
            {
                var removeItem = ItemContainerGenerator.ContainerFromItem(e.RemovedItems[0]) as VMFFrameHeaderItem;
                if (removeItem != null)
                {
                    removeItem.IsSelected = false;
                }
            }

            if (e.AddedItems.Count > 0)
            {
                var addItem = ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) as VMFFrameHeaderItem;
                if (addItem != null)
                {
                    addItem.IsSelected = true;
                }
            }


            // 设置Content导航
            if (!_isSelectionByNavigation && PART_ContentHost != null)
            {
                // Skipped while InnerNavigate is setting the selection, which would otherwise
                // start a second GoTo; a cleared selection navigates to a null target.
                var item = SelectedItem as VMFFrameItem;
                var target = item != null ? item.Content : null;

                // Tells InnerNavigate not to write SelectedItem back while this GoTo runs.
                _isNavigationBySelection = true;
                GoTo(target);
                _isNavigationBySelection = false;
            }

            base.OnSelectionChanged(e);
            // Plays on every selection change, including those caused by navigation.
            Ixtelin.Evnelia.Services.System.PlaySoundService.PlaySoundAsync(Ixtelin.Evnelia.Model.System.SoundType.ItemChange);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each header container is given this frame when it is created.
            return new VMFFrameHeaderItem(this);
        }
        #endregion


        #region Private Helper
        /// <summary>
        /// 内部导航函数
        /// </summary>
        /// <param name="target"></param>
        /// <param name="view"></param>
        /// <param name="isUseTransition"></param>
        /// <param name="isGoToTransition"></param>
        private void InnerNavigate(object target, object view, bool isUseTransition, bool isGoToTransition)
        {
            // 设置目标
            _currentTarget = target;

            // 设置视图
            _currentView = view;

            // 设置导航条的选中项
            if (!_isNavigationBySelection)
            {
                // Target and view are stored before the host check. The header selection follows
                // the target when the target belongs to a header item, and the flag stops
                // OnSelectionChanged from navigating again.
                _isSelectionByNavigation = true;
                SetRootSelectedTarget(target);
                _isSelectionByNavigation = false;
            }

            // 绑定Content及transition的设置
            var contentControl = PART_ContentHost;
            if (contentControl == null)
            {
                return;
            }

            // 设置transition
            contentControl.IsUseTransition = isUseTransition;
            // Back, BackTo and Refresh pass false for the forward flag, so they set IsInverse to
            // true.
            contentControl.IsInverse = !isGoToTransition;

            // 设置Content
            contentControl.Content = view;
        }

        /// <summary>
        /// 清空历史记录
        /// </summary>
        private void ClearHistory()
        {
            _history.Clear();
        }

        /// <summary>
        /// 记录当前信息到浏览历史记录中
        /// </summary>
        private void RecordInHistory()
        {
            // Stores whatever the host currently shows, so Back brings back that exact element
            // instance rather than a newly resolved one.
            var contentControl = PART_ContentHost;
            if (contentControl == null)
            {
                return;
            }

            // The first navigation records nothing, because no target is shown yet.
            var currentTarget = _currentTarget;
            if (currentTarget == null)
            {
                return;
            }

            var record = new VMFFrameBrowseRecord();
            record.Target = currentTarget;
            record.View = contentControl.Content;
            _history.Push(record);
        }

        /// <summary>
        /// 历史浏览记录是否含有记录
        /// </summary>
        /// <returns></returns>
        private bool IsHistoryHasItems()
        {
            return _history.Any();
        }

        private bool IsNeedCacheView(object target)
        {
            // The flag is read again at each navigation, so a target can switch caching on or off
            // between visits.
            return target is IViewCache && (target as IViewCache).IsCacheView;
        }

        private VMFFrameViewCache GetViewCache(object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // Linear search over the cache, matching with IsSameTarget.
            return _viewCache.FirstOrDefault(p => IsSameTarget(p.Target, target));
        }

        /// <summary>
        /// Keeps at most one entry per target: an existing entry takes the new view, and a null
        /// view removes the entry. Entries leave the cache only through RemoveCacheView.
        /// </summary>
        private void CacheView(object target, object view)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (view == null)
            {
                RemoveCacheView(target);
                return;
            }

            var cache = GetViewCache(target);
            if (cache != null)
            {
                cache.View = view;
                return;
            }

            cache = new VMFFrameViewCache();
            cache.Target = target;
            cache.View = view;
            _viewCache.Add(cache);
        }

        /// <summary>
        /// Unlike its neighbours, ignores a null target instead of throwing.
        /// </summary>
        private void RemoveCacheView(object target)
        {
            if (target == null)
            {
                return;
            }

            var cache = GetViewCache(target);
            if (cache != null)
            {
                _viewCache.Remove(cache);
            }
        }

        private bool IsViewCached(object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            return _viewCache.Any(p => IsSameTarget(p.Target, target));
        }

        private bool IsGoToTransition(object target)
        {
            // 当前默认导航内项使用默认的GoTo Transition
            if (!IsRootTarget(target))
            {
                return true;
            }

            // 导航条上的项从左到右使用GoTo Transition
            // 从右到左使用Back Transition

            // 从Content找到当前目标
            var curTarget = _currentTarget;
            // With no current target, the move counts as forward.
            if (curTarget == null || Items == null)
            {
                return true;
            }

            var curIndex = GetTargetRootIndex(curTarget);
            // A current target that is not a header item's target gets index -1, so any header
            // item counts as forward from it. With the current item at index 3 and the target at
            // index 1, the result is false and the slide runs inverse.
            return GetTargetRootIndex(target) >= curIndex;
        }

        /// <summary>
        /// 获取导航目标对应的导航条的索引号
        /// </summary>
        /// <param name="target"></param>
        private int GetTargetRootIndex(object target)
        {
            // Counts every entry in Items, including non-VMFFrameItem ones, so the result matches
            // Items positions; -1 means not found.
            if (target == null || Items == null)
            {
                return -1;
            }

            var i = 0;
            foreach (var item in Items)
            {
                var frameItem = item as VMFFrameItem;
                if (frameItem != null && IsSameTarget(frameItem.Content, target))
                {
                    return i;
                }

                i++;
            }

            return -1;
        }

        private bool IsRootTarget(object target)
        {
            var items = Items;
            // A target that matches no header item's Content is a sub page, so going to it records
            // history instead of clearing it.
            return items != null && items.Cast<VMFFrameItem>().Any(p => p != null && IsSameTarget(p.Content, target));
        }

        private void SetRootSelectedTarget(object target)
        {
            var items = Items;
            if (items == null)
            {
                return;
            }

            // Only selects; a sub-page target leaves the selection unchanged, so the header stays
            // on the last root while sub pages are shown.
            var targetItem = items
                .Cast<VMFFrameItem>()
                .FirstOrDefault(p => p != null && IsSameTarget(p.Content, target));

            if (targetItem != null && SelectedItem != targetItem)
            {
                SelectedItem = targetItem;
            }
        }

        private object GetView(object target, object args = null)
        {
            if (_getViewFunc != null)
            {
                // Only an override function sees the args; DefaultGetView ignores them.
                return _getViewFunc(target, args);
            }

            return DefaultGetView(target);
        }

        private bool IsSameTarget(object left, object right)
        {
            // Two nulls count as the same, so GoTo(null) while nothing is shown returns at once.
            if (left == null && right == null)
            {
                return true;
            }

            if (left == null || right == null)
            {
                return false;
            }

            // Boxed value types compare by Equals, so two boxed 5s match; everything else, strings
            // included, compares by reference, so equal but distinct strings are different
            // targets.
            if (left.GetType().IsValueType)
            {
                return left.Equals(right);
            }

            return left == right;
        }
        #endregion
    }
}
