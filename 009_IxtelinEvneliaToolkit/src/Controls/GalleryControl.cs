/*
 * Extends ListBox so the selected entry is shown large in a TransitionContentControl template
 * part, with an item strip, back/next buttons and a horizontal scroll viewer supplied by other
 * template parts. OnApplyTemplate looks up the parts, pushes the current template, selector and
 * selected value into the host, and wires the commands and wheel handlers. Back, Next, the wheel
 * and a DispatcherTimer all move the selection only by setting SelectedIndex. Every change then
 * flows through OnSelectionChanged, which works out the transition direction, lets
 * SetSelectedContent handlers replace the content, and refreshes the command states.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Ixtelin.WPF.Library.MVVM.Command;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// A template should name its parts and states as declared here. Each part is optional at run
    /// time, because lookups use as-casts and every later use checks for null.
    /// </summary>
    [TemplatePart(Name = PART_SelectedValueHostName, Type = typeof(TransitionContentControl))]
    [TemplatePart(Name = PART_ItemsHostName, Type = typeof(UIElement))]
    [TemplatePart(Name = PART_BackButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PART_NextButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PART_ItemsScrollViewerName, Type = typeof(ScrollViewer))]
    [TemplateVisualState(Name = STATE_Commons_Normal, GroupName = STATEGROUP_Commons)]
    [TemplateVisualState(Name = STATE_Commons_MouseOver, GroupName = STATEGROUP_Commons)]
    public class GalleryControl : ListBox
    {
        #region Template Part

        /// <summary>
        /// Names looked up in OnApplyTemplate. A part missing from the template stays null, and the
        /// matching feature is silently skipped.
        /// </summary>
        protected const string PART_SelectedValueHostName = "PART_SelectedValueHost";
        protected const string PART_ItemsHostName = "PART_ItemsHost";
        protected const string PART_BackButtonName = "PART_BackButton";
        protected const string PART_NextButtonName = "PART_NextButton";
        protected const string PART_ItemsScrollViewerName = "PART_ItemsScrollViewer";

        /// <summary>
        /// Gets the visual element in visual tree which name is <see cref="PART_SelectedValueHostName"/>.
        /// </summary>
        protected TransitionContentControl PART_SelectedValueHost { get; private set; }

        /// <summary>
        /// Gets the visual element in visual tree which name is <see cref="PART_ItemsHostName"/>.
        /// </summary>
        protected UIElement PART_ItemsHost { get; private set; }

        /// <summary>
        /// Gets the visual element in visual tree which name is <see cref="PART_BackButtonName"/>.
        /// </summary>
        protected ButtonBase PART_BackButton { get; private set; }

        /// <summary>
        /// Gets the visual element in visual tree which name is <see cref="PART_NextButtonName"/>.
        /// </summary>
        protected ButtonBase PART_NextButton { get; private set; }

        /// <summary>
        /// Gets the visual element in visual tree which name is <see cref="PART_ItemsScrollViewerName"/>.
        /// </summary>
        protected ScrollViewer PART_ItemsScrollViewer { get; private set; }

        #endregion Template Part 

        #region Template Part Visual State

        /// <summary>
        /// MouseEnter and MouseLeave switch between these two states. OnApplyTemplate resets to
        /// Normal without animation.
        /// </summary>
        protected const string STATEGROUP_Commons = "Commons";
        protected const string STATE_Commons_Normal = "Normal";
        protected const string STATE_Commons_MouseOver = "MouseOver";

        #endregion 

        #region Commons

        /// <summary>
        /// Created on the first start and kept through Unloaded/Loaded cycles, so its Tick handler
        /// is attached only once.
        /// </summary>
        private DispatcherTimer _autoSwitchTimer;

        #endregion Commons

        #region Commons - Selected Value

        /// <summary>
        /// Identifies the <see cref="GalleryControl.SelectedValueTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValueTemplateProperty =
            DependencyProperty.Register("SelectedValueTemplate",
                typeof(DataTemplate),
                typeof(GalleryControl),
                new PropertyMetadata(null, SelectedValueTemplateChanged));

        /// <summary>
        /// The static callback only forwards to the virtual instance method, so subclasses can
        /// change the reaction by overriding it.
        /// </summary>
        private static void SelectedValueTemplateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnSelectedValueTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        /// <summary>
        /// Before the template is applied the host is null and nothing is set here. OnApplyTemplate
        /// later copies the current property value in, so the change is not lost.
        /// </summary>
        protected virtual void OnSelectedValueTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            var selectedValueHost = PART_SelectedValueHost;
            if (selectedValueHost != null)
            {
                selectedValueHost.ContentTemplate = newValue;
            }
        }

        /// <summary>
        /// Gets or sets the template to use to display the selected value.
        /// </summary>
        public DataTemplate SelectedValueTemplate
        {
            get { return (DataTemplate)GetValue(SelectedValueTemplateProperty); }
            set { SetValue(SelectedValueTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="GalleryControl.SelectedValueTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValueTemplateSelectorProperty =
            DependencyProperty.Register("SelectedValueTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(GalleryControl),
                new PropertyMetadata(null, SelectedValueTemplateSelectorChanged));

        private static void SelectedValueTemplateSelectorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnSelectedValueTemplateSelectorChanged((DataTemplateSelector)e.OldValue, (DataTemplateSelector)e.NewValue);
        }

        /// <summary>
        /// Same pattern as the template: applied at once if the host exists, otherwise picked up by
        /// OnApplyTemplate.
        /// </summary>
        protected virtual void OnSelectedValueTemplateSelectorChanged(DataTemplateSelector oldValue, DataTemplateSelector newValue)
        {
            var selectedValueHost = PART_SelectedValueHost;
            if (selectedValueHost != null)
            {
                selectedValueHost.ContentTemplateSelector = newValue;
            }
        }

        /// <summary>
        /// Gets or sets a template selector that provides logic for selecting the <see cref="DataTemplate"/> that will
        /// be used to display the selected value.
        /// </summary>
        public DataTemplateSelector SelectedValueTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(SelectedValueTemplateSelectorProperty); }
            set { SetValue(SelectedValueTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Occurs when transition animation is about to start.
        /// </summary>
        public event EventHandler<TransitionContentChangingArgs> SelectedValueHostContentChanging;

        /// <summary>
        /// Raises the <see cref="SelectedValueHostContentChanging"/> event.
        /// </summary>
        /// <param name="e">An <see cref="TransitionContentChangingArgs"/> that contains the event data.</param>
        protected virtual void RaiseSelectedValueHostContentChanging(TransitionContentChangingArgs e)
        {
            // The delegate is copied to a local so the null check and the call see the same
            // handler list.
            EventHandler<TransitionContentChangingArgs> handler = SelectedValueHostContentChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when transition animation completed.
        /// </summary>
        public event EventHandler<TransitionContentChangedArgs> SelectedValueHostContentTransitionCompleted;

        /// <summary>
        /// Raises the <see cref="SelectedValueHostContentTransitionCompleted"/> event.
        /// </summary>
        /// <param name="e">An <see cref="TransitionContentChangedArgs"/> that contains the event data.</param>
        protected virtual void RaiseSelectedValueHostContentTransitionCompleted(TransitionContentChangedArgs e)
        {
            // Fed from the host's ContentTransitionCompleted, which is only subscribed in
            // OnApplyTemplate once the host part exists.
            EventHandler<TransitionContentChangedArgs> handler = SelectedValueHostContentTransitionCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when about to set content of PART_SelectedValueHost (<see cref="TransitionContentControl"/>).
        /// </summary>
        public event EventHandler<GallerySetSelectedContentArgs> SetSelectedContent;

        /// <summary>
        /// Raises the <see cref="SetSelectedContent"/> event.
        /// </summary>
        /// <param name="e">An <see cref="GallerySetSelectedContentArgs"/> that contains the event data.</param>
        protected virtual void RaiseSetSelectedContent(GallerySetSelectedContentArgs e)
        {
            // Handlers run synchronously before the host's Content is assigned. An
            // OverrideSelectedContent they put on the args is therefore what
            // InnerSetSelectedContent displays.
            EventHandler<GallerySetSelectedContentArgs> handler = SetSelectedContent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion Commons - Selected Value



        #region Commons - Buttons

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsShowButton"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsShowButtonProperty =
            DependencyProperty.Register("IsShowButton",
                typeof(bool),
                typeof(GalleryControl),
                new PropertyMetadata(true, IsShowButtonChanged));

        private static void IsShowButtonChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnIsShowButtonChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Both button flags lead to the same recomputation, so changing either one re-evaluates
        /// the combined result.
        /// </summary>
        protected virtual void OnIsShowButtonChanged(bool oldValue, bool newValue)
        {
            SetPART_ButtonVisibility();
        }

        /// <summary>
        /// Gets or sets whether to show Back/Nnext button.
        /// </summary>
        public bool IsShowButton
        {
            get { return (bool)GetValue(IsShowButtonProperty); }
            set { SetValue(IsShowButtonProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsAutoHideButton"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAutoHideButtonProperty =
            DependencyProperty.Register("IsAutoHideButton",
                typeof(bool),
                typeof(GalleryControl),
                new PropertyMetadata(false, IsAutoHideButtonChanged));

        private static void IsAutoHideButtonChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnIsAutoHideButtonChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsAutoHideButtonChanged(bool oldValue, bool newValue)
        {
            SetPART_ButtonVisibility();
        }

        /// <summary>
        /// Gets or sets whether to auto hide Back/Nnext button when the items source is null or the source item count is one or less.
        /// </summary>
        public bool IsAutoHideButton
        {
            get { return (bool)GetValue(IsAutoHideButtonProperty); }
            set { SetValue(IsAutoHideButtonProperty, value); }
        }

        /// <summary>
        /// IsShowButton gives the base visibility, and IsAutoHideButton can only reduce it. With
        /// auto-hide on, zero or one item collapses both buttons even when IsShowButton is true.
        /// Example: IsShowButton true, IsAutoHideButton true and 1 item gives Collapsed, while 2
        /// items gives Visible. Called from OnApplyTemplate, OnItemsChanged and both flag
        /// callbacks.
        /// </summary>
        protected void SetPART_ButtonVisibility()
        {
            Visibility visibility = IsShowButton ? Visibility.Visible : Visibility.Collapsed;

            if (IsAutoHideButton)
            {
                var items = Items;

                if (items == null || items.Count <= 1)
                {
                    visibility = Visibility.Collapsed;
                }
            }

            // Back and Next always receive the same visibility, and a part the template lacks is
            // skipped.
            var btn = PART_BackButton;
            if (btn != null)
            {
                btn.Visibility = visibility;
            }

            btn = PART_NextButton;
            if (btn != null)
            {
                btn.Visibility = visibility;
            }
        }

        #endregion Commons - Buttons

        #region Commons - Items Host

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsShowItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsShowItemsProperty =
            DependencyProperty.Register("IsShowItems",
                typeof(bool),
                typeof(GalleryControl),
                new PropertyMetadata(true, IsShowItemsChanged));

        private static void IsShowItemsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnIsShowItemsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsShowItemsChanged(bool oldValue, bool newValue)
        {
            SetPART_ItemsHostVisibility();
        }

        /// <summary>
        /// Gets or sets whether to show items host.
        /// </summary>
        public bool IsShowItems
        {
            get { return (bool)GetValue(IsShowItemsProperty); }
            set { SetValue(IsShowItemsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsAutoHideItems"/>dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAutoHideItemsProperty =
            DependencyProperty.Register("IsAutoHideItems",
                typeof(bool),
                typeof(GalleryControl),
                new FrameworkPropertyMetadata(false, IsAutoHideItemsChanged));

        private static void IsAutoHideItemsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnIsAutoHideItemsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsAutoHideItemsChanged(bool oldValue, bool newValue)
        {
            SetPART_ItemsHostVisibility();
        }

        /// <summary>
        /// Gets or sets whether to auto hide items host when the items source is null or the source item count is one or less.
        /// </summary>
        public bool IsAutoHideItems
        {
            get { return (bool)GetValue(IsAutoHideItemsProperty); }
            set { SetValue(IsAutoHideItemsProperty, value); }
        }

        /// <summary>
        /// Follows the same rule as the buttons: IsShowItems sets the base value and
        /// IsAutoHideItems collapses the host for zero or one item. It returns early until the
        /// template supplies the part, and OnApplyTemplate calls it again once PART_ItemsHost is
        /// found.
        /// </summary>
        private void SetPART_ItemsHostVisibility()
        {
            if (PART_ItemsHost == null)
            {
                return;
            }

            Visibility visibility = IsShowItems ? Visibility.Visible : Visibility.Collapsed;

            if (IsAutoHideItems)
            {
                var items = Items;

                if (items == null || items.Count <= 1)
                {
                    visibility = Visibility.Collapsed;
                }
            }

            PART_ItemsHost.Visibility = visibility;
        }

        #endregion Commons - Items Host

        #region Commons - Mouse Wheel

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsEnableMouseWheelSelection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnableMouseWheelSelectionProperty =
            DependencyProperty.Register("IsEnableMouseWheelSelection",
                typeof(bool),
                typeof(GalleryControl),
                new PropertyMetadata(true, IsEnableMouseWheelSelectionChanged));

        private static void IsEnableMouseWheelSelectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnIsEnableMouseWheelSelectionChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// The handler is always removed first and re-added only when enabled, so repeated changes
        /// never attach it twice. Before the template is applied nothing happens here, and
        /// OnApplyTemplate subscribes according to the value at that time.
        /// </summary>
        protected virtual void OnIsEnableMouseWheelSelectionChanged(bool oldValue, bool newValue)
        {
            if (PART_SelectedValueHost != null)
            {
                PART_SelectedValueHost.MouseWheel -= PART_SelectedValueHost_MouseWheel;

                if (newValue)
                {
                    PART_SelectedValueHost.MouseWheel += PART_SelectedValueHost_MouseWheel;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether enable mouse wheel to move back or forward one item in transition-animated way.
        /// </summary>
        public bool IsEnableMouseWheelSelection
        {
            get { return (bool)GetValue(IsEnableMouseWheelSelectionProperty); }
            set { SetValue(IsEnableMouseWheelSelectionProperty, value); }
        }

        #endregion Commons - Mouse Wheel

        #region Commons - Transition

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsUseTransition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsUseTransitionProperty =
            DependencyProperty.Register("IsUseTransition",
                typeof(bool),
                typeof(GalleryControl),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets or sets whether enable transition animation when select another item.
        /// </summary>
        public bool IsUseTransition
        {
            get { return (bool)GetValue(IsUseTransitionProperty); }
            set { SetValue(IsUseTransitionProperty, value); }
        }

        #endregion Commons - Transition

        #region Commons - Cycle Selection

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsCycleSelection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCycleSelectionProperty =
            DependencyProperty.Register("IsCycleSelection",
                typeof(bool),
                typeof(GalleryControl),
                new PropertyMetadata(true, IsCycleSelectionChanged));

        private static void IsCycleSelectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnIsCycleSelectionChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// CanBack and CanNext read this flag, so command sources such as the template buttons are
        /// told to re-query their enabled state.
        /// </summary>
        protected virtual void OnIsCycleSelectionChanged(bool oldValue, bool newValue)
        {
            if (_backCommand != null)
            {
                _backCommand.RaiseCanExecuteChanged();
            }

            if (_nextCommand != null)
            {
                _nextCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether to start from the first item after move to the last, or otherwise.
        /// </summary>
        public bool IsCycleSelection
        {
            get { return (bool)GetValue(IsCycleSelectionProperty); }
            set { SetValue(IsCycleSelectionProperty, value); }
        }

        #endregion Commons - Cycle Selection

        #region Commons - Default Selection

        /// <summary>
        /// Identifies the <see cref="GalleryControl.DefaultSelectionIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultSelectionIndexProperty =
            DependencyProperty.Register("DefaultSelectionIndex",
                typeof(int),
                typeof(GalleryControl),
                new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Gets or sets the default index of item to be selected.
        /// </summary>
        public int DefaultSelectionIndex
        {
            // Read only in OnItemsChanged when items exist and nothing is selected. Setting it
            // afterwards does not move the current selection.
            get { return (int)GetValue(DefaultSelectionIndexProperty); }
            set { SetValue(DefaultSelectionIndexProperty, value); }
        }

        #endregion Commons - Default Selection

        #region Commons - Auto Switch

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsAutoSwitch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAutoSwitchProperty =
            DependencyProperty.Register("IsAutoSwitch",
                typeof(bool),
                typeof(GalleryControl),
                new FrameworkPropertyMetadata(false, IsAutoSwitchChanged));

        /// <summary>
        /// Gets or sets whether to switch to next item automatically at regular interval.
        /// </summary>
        public bool IsAutoSwitch
        {
            get { return (bool)GetValue(IsAutoSwitchProperty); }
            set { SetValue(IsAutoSwitchProperty, value); }
        }

        private static void IsAutoSwitchChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GalleryControl)obj).OnIsAutoSwitchChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Before Loaded the timer is left alone, because GalleryControl_Loaded starts it from the
        /// current IsAutoSwitch value. A value set in XAML therefore still takes effect.
        /// </summary>
        protected virtual void OnIsAutoSwitchChanged(bool oldValue, bool newValue)
        {
            if (IsLoaded)
            {
                SetAutoSwitchTimer(newValue);
            }
        }

        /// <summary>
        /// Starting can be repeated safely: the timer is built once with a fixed 4-second interval,
        /// and Start is skipped while it is already running. Stopping keeps the instance so a later
        /// start reuses it.
        /// </summary>
        private void SetAutoSwitchTimer(bool isStart)
        {
            if (isStart)
            {
                if (_autoSwitchTimer == null)
                {
                    _autoSwitchTimer = new DispatcherTimer();
                    _autoSwitchTimer.Interval = TimeSpan.FromSeconds(4d);
                    _autoSwitchTimer.Tick += _autoSwitchTimer_Tick;
                }

                if (!_autoSwitchTimer.IsEnabled)
                {
                    _autoSwitchTimer.Start();
                }
            }
            else
            {
                if (_autoSwitchTimer != null)
                {
                    _autoSwitchTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Advances one item and always wraps to the first, whatever IsCycleSelection says. It does
        /// nothing with fewer than two items. Math.Max maps a SelectedIndex of -1 to 0. Example
        /// with 3 items: index 2 gives 3, which wraps to 0, and index -1 gives 0. Setting
        /// SelectedIndex runs OnSelectionChanged, which restarts the countdown.
        /// </summary>
        private void _autoSwitchTimer_Tick(object sender, EventArgs e)
        {
            if (this.IsLoaded)
            {
                var items = Items;

                if (items != null && items.Count > 1)
                {
                    int index = Math.Max(SelectedIndex + 1, 0);
                    if (index >= items.Count)
                    {
                        index = 0;
                    }
                    SelectedIndex = index;
                }
            }
        }

        #endregion Commons - Auto Switch

        #region Commons - Selected Item Size

        /// <summary>
        /// Returns an empty Size until the template supplies the host. After that it returns the
        /// host's measured ActualWidth and ActualHeight, which stay zero until a layout pass has
        /// run.
        /// </summary>
        public Size SelectedContentActualSize
        {
            get
            {
                return PART_SelectedValueHost == null ? default(Size) : new Size(PART_SelectedValueHost.ActualWidth, PART_SelectedValueHost.ActualHeight);
            }
        }

        #endregion Commons - Selected Item Size

        #region Commons - Bring Item To View

        /// <summary>
        /// Identifies the <see cref="GalleryControl.IsAutoBringItemToView"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAutoBringItemToViewProperty =
            DependencyProperty.Register("IsAutoBringItemToView",
                typeof(bool),
                typeof(GalleryControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets whether to auto bring item (UIElement) to view which IsSelected changed to true.
        /// </summary>
        public bool IsAutoBringItemToView
        {
            get { return (bool)GetValue(IsAutoBringItemToViewProperty); }
            set { SetValue(IsAutoBringItemToViewProperty, value); }
        }

        #endregion Commons - Bring Item To View



        #region Commons - Controll Current Selected

        /// <summary>
        /// Each command is created on first access, normally when OnApplyTemplate binds the
        /// buttons. The null checks before RaiseCanExecuteChanged elsewhere skip commands nobody
        /// has asked for yet.
        /// </summary>
        private RelayCommand _backCommand;
        public ICommand BackCommand
        {
            get { return _backCommand ?? (_backCommand = new RelayCommand(Back, CanBack)); }
        }

        private RelayCommand _nextCommand;
        public ICommand NextCommand
        {
            get { return _nextCommand ?? (_nextCommand = new RelayCommand(Next, CanNext)); }
        }

        /// <summary>
        /// Steps to the previous index. Math.Min pulls an out-of-range selection back to the last
        /// item. A result below zero wraps to the last item when IsCycleSelection is on; otherwise
        /// the method returns without change. Example with 4 items: index 0 gives -1, which becomes
        /// 3 with cycling, and no selection (-1) gives -2, which also becomes 3.
        /// </summary>
        public void Back()
        {
            var items = Items;

            if (items == null || items.Count <= 0)
            {
                return;
            }

            int index = Math.Min(items.Count - 1, SelectedIndex - 1);

            if (index < 0)
            {
                if (IsCycleSelection)
                {
                    index = items.Count - 1;
                }
                else
                {
                    return;
                }
            }

            SelectedIndex = index;
        }

        /// <summary>
        /// With cycling, any list of two or more items allows Back. Without cycling, the current
        /// index must also be above 0. Used as the command's CanExecute and by the wheel handler.
        /// </summary>
        public bool CanBack()
        {
            if (IsCycleSelection)
            {
                return Items != null && Items.Count > 1;
            }
            else
            {
                return Items != null && Items.Count > 1 && SelectedIndex > 0;
            }
        }

        /// <summary>
        /// Math.Max turns no selection (-1) into 0, so Next then selects the first item. Going past
        /// the end wraps to 0 with cycling and otherwise returns without change. Example with 4
        /// items: index 3 gives 4, which becomes 0 when cycling.
        /// </summary>
        public void Next()
        {
            var items = Items;
            if (items == null || items.Count <= 0)
            {
                return;
            }

            int index = Math.Max(0, SelectedIndex + 1);
            if (index > items.Count - 1)
            {
                if (IsCycleSelection)
                {
                    index = 0;
                }
                else
                {
                    return;
                }
            }

            SelectedIndex = index;
        }

        /// <summary>
        /// Without cycling, the selection must not already be on the last item. A SelectedIndex of
        /// -1 passes this test, which matches Next moving to index 0.
        /// </summary>
        public bool CanNext()
        {
            if (IsCycleSelection)
            {
                return Items != null && Items.Count > 1;
            }
            else
            {
                return Items != null && Items.Count > 1 && SelectedIndex < Items.Count - 1;
            }
        }

        #endregion Commons - Controll Current Selected

        /// <summary>
        /// Points the default style key at this type, so the control takes its template from a
        /// style keyed to GalleryControl rather than ListBox's.
        /// </summary>
        static GalleryControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GalleryControl), new FrameworkPropertyMetadata(typeof(GalleryControl)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GalleryControl"/> class.
        /// </summary>
        public GalleryControl()
        {
            // The timer's lifetime follows Loaded and Unloaded, so ticks stop while the control is
            // out of the visual tree.
            Unloaded += GalleryControl_Unloaded;
            Loaded += GalleryControl_Loaded;
            MouseEnter += GalleryControl_MouseEnter;
            MouseLeave += GalleryControl_MouseLeave;
        }

        private void GalleryControl_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, STATE_Commons_Normal, true);
        }

        private void GalleryControl_MouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, STATE_Commons_MouseOver, true);
        }

        private void GalleryControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetAutoSwitchTimer(IsAutoSwitch);
        }

        private void GalleryControl_Unloaded(object sender, RoutedEventArgs e)
        {
            SetAutoSwitchTimer(false);
        }

        /// <summary>
        /// Every entry in the strip is wrapped in a GalleryItem, and OnSelectionChanged casts
        /// containers back to that type before bringing them into view.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GalleryItem();
        }

        /// <summary>
        /// The host receives its template, selector and SelectedValue before the ContentChanging
        /// and ContentTransitionCompleted forwarders are attached. Wheel subscription follows
        /// IsEnableMouseWheelSelection at this moment, and later changes go through
        /// OnIsEnableMouseWheelSelectionChanged.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            PART_SelectedValueHost = GetTemplateChild(PART_SelectedValueHostName) as TransitionContentControl;
            if (PART_SelectedValueHost != null)
            {
                if (IsEnableMouseWheelSelection)
                {
                    PART_SelectedValueHost.MouseWheel += PART_SelectedValueHost_MouseWheel;
                }

                PART_SelectedValueHost.ContentTemplate = SelectedValueTemplate;
                PART_SelectedValueHost.ContentTemplateSelector = SelectedValueTemplateSelector;
                PART_SelectedValueHost.Content = SelectedValue;
                PART_SelectedValueHost.ContentChanging += PART_SelectedValueHost_ContentChanging;
                PART_SelectedValueHost.ContentTransitionCompleted += PART_SelectedValueHost_ContentTransitionCompleted;
            }

            PART_ItemsHost = GetTemplateChild(PART_ItemsHostName) as UIElement;
            // Called right after the lookup, because the flag callbacks may already have run while
            // the part was still null.
            SetPART_ItemsHostVisibility();

            PART_BackButton = GetTemplateChild(PART_BackButtonName) as ButtonBase;
            if (PART_BackButton != null)
            {
                // Binding the command lets the button's enabled state follow CanBack and CanNext
                // whenever RaiseCanExecuteChanged is called.
                PART_BackButton.Command = BackCommand;
            }

            PART_NextButton = GetTemplateChild(PART_NextButtonName) as ButtonBase;
            if (PART_NextButton != null)
            {
                PART_NextButton.Command = NextCommand;
            }
            // Runs after both buttons are found, so whichever parts exist get the computed
            // visibility together.
            SetPART_ButtonVisibility();

            PART_ItemsScrollViewer = GetTemplateChild(PART_ItemsScrollViewerName) as ScrollViewer;
            if (PART_ItemsScrollViewer != null)
            {
                PART_ItemsScrollViewer.PreviewMouseWheel += PART_ItemsScrollViewer_PreviewMouseWheel;
            }

            // Goes to Normal without animation, so a freshly applied template starts from a known
            // state.
            VisualStateManager.GoToState(this, STATE_Commons_Normal, false);
        }

        /// <summary>
        /// Turns the wheel into horizontal scrolling of the item strip.
        /// </summary>
        private void PART_ItemsScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = PART_ItemsScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // When the viewer can scroll vertically, the event is left to its default vertical
            // handling.
            if (scrollViewer.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled && scrollViewer.ScrollableHeight > 0d)
            {
                return;
            }

            // Nothing to do when horizontal scrolling is disabled or the content already fits.
            if (scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled || scrollViewer.ScrollableWidth <= 0d)
            {
                return;
            }

            // Each wheel event moves 90 units, clamped to the range 0 to ScrollableWidth. Wheel up
            // (positive Delta) scrolls left and wheel down scrolls right. Example: offset 50 with
            // wheel up goes to 0, not -40; offset 400 with ScrollableWidth 450 and wheel down goes
            // to 450.
            double offsetX = scrollViewer.HorizontalOffset;
            double toOffsetX = 0d;
            if (e.Delta > 0)
            {
                toOffsetX = Math.Max(0d, offsetX - 90d);
            }
            else
            {
                toOffsetX = Math.Min(scrollViewer.ScrollableWidth, offsetX + 90d);
            }

            scrollViewer.ScrollToHorizontalOffset(toOffsetX);
        }

        private void PART_SelectedValueHost_ContentTransitionCompleted(object sender, TransitionContentChangedArgs e)
        {
            RaiseSelectedValueHostContentTransitionCompleted(e);
        }

        private void PART_SelectedValueHost_ContentChanging(object sender, TransitionContentChangingArgs e)
        {
            RaiseSelectedValueHostContentChanging(e);
        }

        /// <summary>
        /// Wheel up selects the previous item and wheel down the next. The Can checks stop
        /// non-cycling lists at either end. Only the sign of Delta is used, so one event moves at
        /// most one item.
        /// </summary>
        private void PART_SelectedValueHost_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                if (CanBack())
                {
                    Back();
                }
            }
            else
            {
                if (CanNext())
                {
                    Next();
                }
            }
        }

        /// <summary>
        /// Every selection change, whatever its source, restarts a running auto-switch timer, so
        /// the new item gets a full interval before the next tick.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            RestartSwitchTimerIfNeed();

            // Only the first added and first removed items are considered. When nothing was added,
            // value is null and the host content is cleared unless a handler overrides it.
            object value = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
            object lastValue = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;

            // Reference comparison: when the same object is both added and removed, or both sides
            // are null, the host is left as it is.
            if (value == lastValue)
            {
                return;
            }

            bool isInverseTransition = false;
            bool isUseTransition = false;

            var items = Items;
            // Animation is used only when moving between two real items. Selecting from no
            // selection, or clearing the selection, swaps the content without a transition.
            if (value != null && lastValue != null && items != null)
            {
                isUseTransition = true;

                // Direction comes from list order: whichever of the two items the scan meets first
                // decides. Example with items A, B, C and B selected: choosing A meets A first, so
                // the transition is inverse, while choosing C meets B first, so it runs forward. A
                // wrap from C to A also meets A first and runs inverse.
                foreach (var item in items)
                {
                    if (item == lastValue)
                    {
                        //Item IsSelected property is set to true before IsSelected value set to 'lastValue' is changed to false.
                        break;
                    }
                    else if (item == value)
                    {
                        isInverseTransition = true;
                        break;
                    }
                }
            }

            // IsUseTransition can only switch the animation off; it never forces one where the
            // checks above decided against it.
            if (!IsUseTransition)
            {
                isUseTransition = false;
            }

            InnerSetSelectedContent(value, isUseTransition, isInverseTransition);

            // Refreshes the Back/Next enabled states, because without cycling they depend on the
            // new index.
            if (_backCommand != null)
            {
                _backCommand.RaiseCanExecuteChanged();
            }

            if (_nextCommand != null)
            {
                _nextCommand.RaiseCanExecuteChanged();
            }

            // ContainerFromItem returns null when no container has been generated for the item
            // yet, and then no scrolling happens.
            if (value != null && IsAutoBringItemToView)
            {
                GalleryItem galleryItem = ItemContainerGenerator.ContainerFromItem(value) as GalleryItem;
                if (galleryItem != null)
                {
                    galleryItem.BringIntoView();
                }
            }
        }

        /// <summary>
        /// The transition flags are set on the host before Content is assigned, so they are in
        /// place when the content changes. SetSelectedContent handlers see the raw value and may
        /// supply OverrideSelectedContent. A null override falls back to the value itself. Nothing
        /// happens while the host part is missing.
        /// </summary>
        private void InnerSetSelectedContent(object content, bool isUseTransition, bool isInverseTransition)
        {
            var selectedValueHost = PART_SelectedValueHost;

            if (selectedValueHost != null)
            {
                selectedValueHost.IsUseTransition = isUseTransition;
                selectedValueHost.IsInverse = isInverseTransition;

                var args = new GallerySetSelectedContentArgs();
                args.SelectedValue = content;
                RaiseSetSelectedContent(args);

                selectedValueHost.Content = args.OverrideSelectedContent ?? content;
            }
        }

        /// <summary>
        /// Stop followed by Start resets a running DispatcherTimer's countdown. A stopped or
        /// never-created timer stays stopped.
        /// </summary>
        private void RestartSwitchTimerIfNeed()
        {
            if (_autoSwitchTimer != null && _autoSwitchTimer.IsEnabled)
            {
                _autoSwitchTimer.Stop();
                _autoSwitchTimer.Start();
            }
        }

        /// <summary>
        /// Recomputes strip and button visibility, because both depend on the item count.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            SetPART_ItemsHostVisibility();
            SetPART_ButtonVisibility();

            // When items exist but nothing is selected, DefaultSelectionIndex is applied later on
            // the UI thread through a task scheduled on the current synchronization context, not
            // during the collection-change notification. Example: SelectedIndex -1 with
            // DefaultSelectionIndex 0 schedules selecting item 0, while DefaultSelectionIndex -1
            // schedules nothing.
            if (HasItems && SelectedIndex < 0 && SelectedIndex != DefaultSelectionIndex)
            {
                Task.Factory.StartNew(() =>
                {
                    SelectedIndex = DefaultSelectionIndex;
                },
                   CancellationToken.None,
                   TaskCreationOptions.None,
                   TaskScheduler.FromCurrentSynchronizationContext()
               );

                return;
            }
        }
    }
}
