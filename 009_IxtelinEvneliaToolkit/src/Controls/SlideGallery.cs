/*
 * A Selector that shows one item at a time and moves the selection forward or backward, wrapping
 * at both ends. The moves come from two optional navigation buttons or, when IsAutoSwitch is true,
 * from a four-second DispatcherTimer. The timer is created lazily and runs only while the control
 * is loaded: Loaded starts it according to IsAutoSwitch and Unloaded stops it. It is also
 * restarted on every selection change, so the interval counts from the last change. On each change
 * to the items, the navigation parts are collapsed unless there are at least two items, and a
 * non-empty list with nothing selected is given index 0. Mouse enter and leave switch between the
 * Normal and MouseOver visual states.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    [TemplatePart(Name = SlideGallery.PART_PreNavButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = SlideGallery.PART_NextNavButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = SlideGallery.PART_SelectionBarName, Type = typeof(Selector))]
    [TemplateVisualState(Name = SlideGallery.STATE_Commons_Normal, GroupName = SlideGallery.STATEGROUP_Commons)]
    [TemplateVisualState(Name = SlideGallery.STATE_Commons_MouseOver, GroupName = SlideGallery.STATEGROUP_Commons)]
    public class SlideGallery : Selector
    {
        #region Template Parts
        public const string PART_PreNavButtonName = "PART_PreNavButton";
        public const string PART_NextNavButtonName = "PART_NextNavButton";
        public const string PART_SelectionBarName = "PART_SelectionBar";

        /// <summary>
        /// These stay null until OnApplyTemplate finds the named parts. Each part is optional, and
        /// every use checks for null.
        /// </summary>
        ButtonBase _part_PreNavButton;
        ButtonBase _part_NextNavButton;
        Selector _part_SelectionBar;
        /// <summary>
        /// Null until auto-switching is first started. After that the same instance is reused, so
        /// its Tick handler is attached only once.
        /// </summary>
        DispatcherTimer _autoSwitchTimer;
        #endregion

        #region States

        protected const string STATEGROUP_Commons = "Commons";
        protected const string STATE_Commons_Normal = "Normal";
        protected const string STATE_Commons_MouseOver = "MouseOver";

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty IsAutoSwitchProperty = DependencyProperty.Register(
            "IsAutoSwitch", typeof(bool), typeof(SlideGallery),
            new FrameworkPropertyMetadata(false, IsAutoSwitchChanged));

        public bool IsAutoSwitch
        {
            get { return (bool)this.GetValue(IsAutoSwitchProperty); }
            set { this.SetValue(IsAutoSwitchProperty, value); }
        }

        private static void IsAutoSwitchChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as SlideGallery).OnIsAutoSwitchChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// 是否自动切换发生变化后引发
        /// </summary>
        /// <param name="oldValue">更改前的值</param>
        /// <param name="newValue">更改后的值</param>
        protected virtual void OnIsAutoSwitchChanged(bool oldValue, bool newValue)
        {
            // Before Loaded, the new value is only stored. OnSlideGalleryLoaded reads IsAutoSwitch
            // and starts the timer at that point.
            if (IsLoaded)
            {
                SetAutoSwitchTimer(newValue);
            }
        }

        private void SetAutoSwitchTimer(bool isStart)
        {
            if (isStart)
            {
                if (_autoSwitchTimer == null)
                {
                    _autoSwitchTimer = new DispatcherTimer();
                    _autoSwitchTimer.Interval = TimeSpan.FromSeconds(4);
                    _autoSwitchTimer.Tick += OnAutoSwitchTimerTick;
                }
                if (!_autoSwitchTimer.IsEnabled)
                {
                    _autoSwitchTimer.Start();
                }
            }
            else
            {
                // Stopping keeps the instance, so a later start reuses it rather than creating a
                // second timer.
                if (_autoSwitchTimer != null)
                {
                    _autoSwitchTimer.Stop();
                }
            }
        }

        private void RestartSwitchTimerIfNeed()
        {
            // Stop followed by Start resets the countdown. With a selection made 3 seconds into
            // the 4-second interval, the next automatic advance comes 4 seconds after that
            // selection, not 1. A timer that is stopped or was never created is left alone.
            if (_autoSwitchTimer != null && _autoSwitchTimer.IsEnabled)
            {
                _autoSwitchTimer.Stop();
                _autoSwitchTimer.Start();
            }
        }

        void OnAutoSwitchTimerTick(object sender, EventArgs e)
        {
            // With zero or one item there is nothing to rotate to, so ticks do nothing unless the
            // control is loaded and holds at least two items.
            if (IsLoaded && HasItems && Items.Count > 1)
            {
                OnGoNext();
            }
        }

        /// <summary>
        /// Registered read-only, so only code holding this key can change the value. The CLR setter
        /// below is internal for that reason.
        /// </summary>
        protected static readonly DependencyPropertyKey IsSlidingPropertyKey = DependencyProperty.RegisterReadOnly(
            "IsSliding", typeof(bool), typeof(SlideGallery),
            new FrameworkPropertyMetadata(false, IsSlidingChanged));

        public static readonly DependencyProperty IsSlidingProperty = IsSlidingPropertyKey.DependencyProperty;
        public bool IsSliding
        {
            get { return (bool)this.GetValue(IsSlidingProperty); }
            internal set { this.SetValue(IsSlidingPropertyKey, value); }
        }

        private static void IsSlidingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as SlideGallery).OnIsSlidingChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// 是否正在滑动发生变化后引发
        /// </summary>
        /// <param name="oldValue">更改前的值</param>
        /// <param name="newValue">更改后的值</param>
        protected virtual void OnIsSlidingChanged(bool oldValue, bool newValue)
        {

        }
        #endregion

        /// <summary>
        /// Makes the control look up its default style, and with it the template providing the
        /// named parts, by the SlideGallery type.
        /// </summary>
        static SlideGallery()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlideGallery), new FrameworkPropertyMetadata(typeof(SlideGallery)));
        }

        #region Ctor

        public SlideGallery()
            : base()
        {
            // These are wired in the constructor so the visual-state and timer handling work
            // before the template is applied.
            MouseEnter += OnSlideGalleryMouseEnter;
            MouseLeave += OnSlideGalleryMouseLeave;
            Loaded += OnSlideGalleryLoaded;
            Unloaded += OnSlideGalleryUnloaded;
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// The visibility pass runs here because OnItemsChanged may already have run before the
        /// parts existed. GoToState with false jumps to Normal without transitions.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _part_PreNavButton = GetTemplateChild(PART_PreNavButtonName) as ButtonBase;
            if (_part_PreNavButton != null)
            {
                _part_PreNavButton.Click += OnPreNavButtonClick;
            }
            _part_NextNavButton = GetTemplateChild(PART_NextNavButtonName) as ButtonBase;
            if (_part_NextNavButton != null)
            {
                _part_NextNavButton.Click += OnNextNavButtonClick;
            }
            _part_SelectionBar = GetTemplateChild(PART_SelectionBarName) as Selector;
            if (_part_SelectionBar != null)
            {
                _part_SelectionBar.MouseDown += OnSelectionBarMouseDown;
                _part_SelectionBar.MouseUp += OnSelectionBarMouseUp;
            }

            InvalidatePARTVisibility();

            VisualStateManager.GoToState(this, STATE_Commons_Normal, false);
        }

        /// <summary>
        /// The base call runs first so HasItems and Items.Count reflect the change before
        /// visibility and default selection are recomputed.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            InvalidatePARTVisibility();
            InvalidateDefaultSelectedIndex();
        }

        /// <summary>
        /// Any selection change, manual or automatic, restarts the countdown before the base class
        /// raises SelectionChanged.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            RestartSwitchTimerIfNeed();
            base.OnSelectionChanged(e);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Together with the MouseDown handler below, marking the event handled stops it at the
        /// bar. Ancestors' handlers registered without handledEventsToo therefore never see it.
        /// </summary>
        void OnSelectionBarMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true; // Ignore all MouseUp Action here
        }

        void OnSelectionBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true; // Ignore all MouseDown Action here
        }

        void OnSlideGalleryUnloaded(object sender, RoutedEventArgs e)
        {
            SetAutoSwitchTimer(false);
        }

        void OnSlideGalleryLoaded(object sender, RoutedEventArgs e)
        {
            SetAutoSwitchTimer(IsAutoSwitch);
        }

        void OnSlideGalleryMouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, STATE_Commons_Normal, true);
        }

        void OnSlideGalleryMouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, STATE_Commons_MouseOver, true);
        }

        void OnNextNavButtonClick(object sender, RoutedEventArgs e)
        {
            // Navigation clicks are ignored while IsSliding is true.
            if (!IsSliding)
            {
                OnGoNext();
            }
        }

        void OnPreNavButtonClick(object sender, RoutedEventArgs e)
        {
            if (!IsSliding)
            {
                OnGoPrevious();
            }
        }

        protected virtual void OnGoPrevious()
        {
            if (HasItems)
            {
                // Math.Max treats no selection (-1) as index 0, so Previous from no selection
                // wraps to the last item. With 3 items, index 0 becomes 2.
                var index = Math.Max(SelectedIndex, 0);
                var newIndex = index - 1;
                if (newIndex < 0)
                {
                    SelectedIndex = Items.Count - 1;
                }
                else
                {
                    SelectedIndex = newIndex;
                }
            }
        }

        protected virtual void OnGoNext()
        {
            if (HasItems)
            {
                // With no selection this also starts from 0, so Next selects index 1. With 3
                // items, index 2 gives newIndex 3, which wraps to 0.
                var index = Math.Max(SelectedIndex, 0);
                var newIndex = index + 1;
                if (newIndex >= Items.Count)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    SelectedIndex = newIndex;
                }
            }
        }

        void InvalidateDefaultSelectedIndex()
        {
            if (HasItems && SelectedIndex < 0)
            {
                // The assignment is queued on the current synchronization context and runs after
                // OnItemsChanged returns, rather than setting the selection inside the
                // items-changed callback.
                Task.Factory.StartNew(() =>
                {
                    SelectedIndex = 0;
                },
                System.Threading.CancellationToken.None, TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        void InvalidatePARTVisibility()
        {
            var visibility = Visibility.Visible;
            // Zero or one item collapses both navigation buttons and the selection bar. Two or
            // more items show them.
            if (!HasItems || Items.Count <= 1)
            {
                visibility = Visibility.Collapsed;
            }

            if (_part_NextNavButton != null)
            {
                _part_NextNavButton.Visibility = visibility;
            }
            if (_part_PreNavButton != null)
            {
                _part_PreNavButton.Visibility = visibility;
            }
            if (_part_SelectionBar != null)
            {
                _part_SelectionBar.Visibility = visibility;
            }
        }

        #endregion
    }
}
