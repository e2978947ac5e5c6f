/*
 * Lays out tiles of TitleWidth by TitleHeight in a wrapping grid and creates containers only for
 * the lines that fall inside the viewport. MeasureOverride works out the items per line, the
 * scroll extent and the viewport, realizes the visible containers, removes the others and stores
 * the first tile's offset, which ArrangeOverride uses to place children in line order. As its own
 * IScrollInfo, the panel holds the scroll offset, clamps it in the Set methods and remeasures. It
 * also asks an IIncrementalLoadingCaller owner for more items near the end, reveals children one
 * after another on the first arrange, and scrolls an enclosing VirtualizingComponentPanel so that
 * a focused tile is visible.
 */
using Ixtelin.WPF.Library.Controls;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Horizontal fills rows left to right and scrolls vertically; Vertical fills columns top to
    /// bottom and scrolls horizontally.
    /// </summary>
    public class VirtualizingTitlePanel : VirtualizingPanel, IScrollInfo
    {
        #region Fields
        #region 依赖属性
        /// <summary>
        /// 标题宽度
        /// </summary>
        public static readonly DependencyProperty TitleWidthProperty =
            DependencyProperty.Register(
              nameof(TitleWidth),
              typeof(double),
              typeof(VirtualizingTitlePanel),
              new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// 标题高度
        /// </summary>
        public static readonly DependencyProperty TitleHeightProperty =
            DependencyProperty.Register(
              nameof(TitleHeight),
              typeof(double),
              typeof(VirtualizingTitlePanel),
              new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// 排列方向
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
              nameof(Orientation),
              typeof(Orientation),
              typeof(VirtualizingTitlePanel),
              new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// 项显示延时
        /// </summary>
        public static readonly DependencyProperty ItemDisplayDelayProperty =
            DependencyProperty.Register(
             nameof(ItemDisplayDelay),
             typeof(TimeSpan),
             typeof(VirtualizingTitlePanel),
             new PropertyMetadata(TimeSpan.FromSeconds(0.1)));
        #endregion

        #region 文字流属性
        /// <summary>
        /// Holds the negative remainder of the scroll offset within one tile: titleHeight 100 and
        /// offset.Y 250 give (0, -50), so the partly scrolled first row starts above the top edge.
        /// </summary>
        private Point _childOffset; //记录第1个子控件左上角的偏移量
        /// <summary>
        /// Never below 1, so the line count division in MeasureOverride never divides by zero.
        /// </summary>
        private int _childLineWidth; //项目控件每行显示数量
        private int _childLineCount; //项目控件行数

        /// <summary>
        /// Only the scrolling axis grows with the number of lines; the other side equals the
        /// available size.
        /// </summary>
        private Size _extent; //滚动范围
        private Size _viewPort; //滚动可视区域
        /// <summary>
        /// Only X is used in Vertical mode and only Y in Horizontal mode.
        /// </summary>
        private Point _offset; //滚动偏移量
        #endregion

        /// <summary>
        /// 控制虚拟化ComponentPanel动画播放
        /// </summary>
        private bool _isDisplayAnimationStarted = false;

        /// <summary>
        /// 代表虚拟化的父ComponentPanel
        /// </summary>
        private VirtualizingComponentPanel _parentComponentPanel;
        #endregion

        #region Constructor
        public VirtualizingTitlePanel()
        {
            // The parent VirtualizingComponentPanel is looked up on Loaded, once the panel is in
            // the visual tree.
            Loaded += VirtualizingTitlePanel_Loaded;
            Keyboard.AddGotKeyboardFocusHandler(this, KeyboardFocusChangedHandler);
        }
        #endregion

        #region Properties
        /// <summary>
        /// 标题宽度
        /// </summary>
        public double TitleWidth
        {
            get { return (double)GetValue(TitleWidthProperty); }
            set { SetValue(TitleWidthProperty, value); }
        }

        /// <summary>
        /// 标题高度
        /// </summary>
        public double TitleHeight
        {
            get { return (double)GetValue(TitleHeightProperty); }
            set { SetValue(TitleHeightProperty, value); }
        }

        /// <summary>
        /// 排列模式
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// 项显示延时
        /// </summary>
        public TimeSpan ItemDisplayDelay
        {
            get { return (TimeSpan)GetValue(ItemDisplayDelayProperty); }
            set { SetValue(ItemDisplayDelayProperty, value); }
        }
        #endregion

        #region Overrides
        protected override Size MeasureOverride(Size availableSize)
        {
            var internalChildren = InternalChildren;
            var generator = ItemContainerGenerator;

            var itemsOwner = ItemsControl.GetItemsOwner(this);
            var itemCount = itemsOwner.HasItems ? itemsOwner.Items.Count : 0;

            var titleWidth = this.TitleWidth;
            var titleHeight = this.TitleHeight;
            var orientation = this.Orientation;

            // An owner that implements this interface takes part in incremental loading; for any
            // other owner the check below is skipped.
            var incrementalLoadingCaller = itemsOwner as IIncrementalLoadingCaller;

            #region 标题大小非法时直接返回
            // Both sizes default to NaN, so until both are finite and positive, nothing is
            // realized and the whole available size is reported.
            if (double.IsNaN(titleWidth) || double.IsInfinity(titleWidth) || titleWidth <= 0 ||
                double.IsNaN(titleHeight) || double.IsInfinity(titleHeight) || titleHeight <= 0)
            {
                return availableSize;
            }
            #endregion

            #region 计算每行/列显示的项数、总行数
            if (orientation == Orientation.Vertical)
            {
                // Takes as many tiles as fit the height, so 350 / 100 gives 3, and keeps at least
                // 1 even when a tile is taller than the panel.
                _childLineWidth = Math.Max((int)Math.Floor(availableSize.Height / titleHeight), 1);
            }
            else
            {
                _childLineWidth = Math.Max((int)Math.Floor(availableSize.Width / titleWidth), 1);
            }
            // 10 items at 3 per line give 4 lines.
            _childLineCount = (int)Math.Ceiling((double)itemCount / _childLineWidth);
            #endregion

            #region 计算可视区域大小
            if (orientation == Orientation.Vertical)
            {
                _extent = new Size(_childLineCount * titleWidth, availableSize.Height);
                // The cross-axis viewport is trimmed to whole tiles, so height 350 with 100-high
                // tiles gives 300.
                _viewPort.Height = Math.Min(availableSize.Height, _childLineWidth * titleHeight);
                // An unbounded width shows everything, so the viewport equals the extent and there
                // is nothing to scroll.
                _viewPort.Width = double.IsInfinity(availableSize.Width) ? _extent.Width : availableSize.Width;
            }
            else
            {
                // Same as Vertical with the axes swapped: rows stack downward and the width is
                // trimmed to whole tiles.
                _extent = new Size(availableSize.Width, _childLineCount * titleHeight);
                _viewPort.Width = Math.Min(availableSize.Width, _childLineWidth * titleWidth);
                _viewPort.Height = double.IsInfinity(availableSize.Height) ? _extent.Height : availableSize.Height;
            }
            #endregion

            #region 计算偏移量、子控件起始位置、子控件终止位置、子控件索引
            // Clamps a local copy; _offset itself is left unchanged here.
            var offset = _offset;
            var firstVisibleChildIndex = 0;
            var lastVisibleChildIndex = 0;
            var lastChildIndex = 0;

            if (orientation == Orientation.Vertical)
            {
                offset.X = Math.Min(offset.X, Math.Max(_extent.Width - _viewPort.Width, 0));
                firstVisibleChildIndex = (int)(Math.Floor(offset.X / titleWidth)) * _childLineWidth;
                lastChildIndex = (int)(Math.Ceiling((offset.X + _viewPort.Width) / titleWidth)) * _childLineWidth - 1;
                lastVisibleChildIndex = Math.Min(lastChildIndex, itemCount - 1);
                _childOffset = new Point(-(offset.X % titleWidth), 0);
            }
            else
            {
                // With titleHeight 100, 4 per row, offset.Y 250 and viewport 300, the first index
                // is floor(2.5)*4 = 8, lastChildIndex is ceil(5.5)*4-1 = 23, capped at
                // itemCount-1, and the first row starts 50 above the top.
                offset.Y = Math.Min(offset.Y, Math.Max(_extent.Height - _viewPort.Height, 0));
                firstVisibleChildIndex = (int)(Math.Floor(offset.Y / titleHeight)) * _childLineWidth;
                lastChildIndex = (int)(Math.Ceiling((offset.Y + _viewPort.Height) / titleHeight)) * _childLineWidth - 1;
                lastVisibleChildIndex = Math.Min(lastChildIndex, itemCount - 1);
                _childOffset = new Point(0, -(offset.Y % titleHeight));
            }
            #endregion

            #region 生成可视区域内的项
            var firstVisibleItemPos = generator.GeneratorPositionFromIndex(firstVisibleChildIndex);
            // A non-zero Offset means the first visible item has no container yet, so it is
            // inserted just after the preceding realized child.
            var childIndex = (firstVisibleItemPos.Offset == 0) ? firstVisibleItemPos.Index : firstVisibleItemPos.Index + 1;
            bool newlyRealized;
            // Passing true lets generation begin at an already realized container; GenerateNext
            // then also returns existing containers, which are only remeasured.
            using (generator.StartAt(firstVisibleItemPos, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstVisibleChildIndex; itemIndex <= lastVisibleChildIndex; ++itemIndex, ++childIndex)
                {
                    var child = generator.GenerateNext(out newlyRealized) as UIElement;
                    if (newlyRealized)
                    {
                        // New containers are inserted at their item position, so InternalChildren
                        // stays in item order, which ArrangeOverride relies on.
                        if (childIndex >= internalChildren.Count)
                            AddInternalChild(child);
                        else
                            InsertInternalChild(childIndex, child);
                        generator.PrepareItemContainer(child);
                    }
                    // Every child is measured at exactly one tile size, whatever size it would
                    // like.
                    child.Measure(new Size(titleWidth, titleHeight));
                }
            }
            #endregion

            #region 清除已经滚出视线的项
            // Realized children outside the visible item range leave both the generator and
            // InternalChildren.
            CleanUpItems(firstVisibleChildIndex, lastVisibleChildIndex);
            #endregion

            #region 通知宿主ScrollViewver可滚动范围
            // Lets the ScrollViewer re-read extent, viewport and offset.
            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();
            #endregion

            #region 检查是否需要加载更多项
            if (incrementalLoadingCaller != null)
            {
                // True once the visible lines reach within LoadingThreshold lines of the end: with
                // 40 items, 4 per line and threshold 2, the bound is 40-8-1 = 31, so
                // lastChildIndex 32 or more requests more. The current flag is passed on every
                // measure.
                var itemReachable = ((lastChildIndex) > itemCount - incrementalLoadingCaller.LoadingThreshold * _childLineWidth - 1);
                incrementalLoadingCaller.NotifyLoadMoreItems(itemReachable);
            }
            #endregion

            // Reports the viewport rather than the extent, so the panel asks only for the space it
            // shows.
            return _viewPort;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var itemDisplayDelay = ItemDisplayDelay.TotalSeconds;
            var internalChildren = InternalChildren;
            var generator = ItemContainerGenerator;
            var childOffset = _childOffset;
            var childLineOffset = 0;

            var titleWidth = this.TitleWidth;
            var titleHeight = this.TitleHeight;
            var orientation = this.Orientation;

            #region 标题大小非法时直接返回
            if (double.IsNaN(titleWidth) || double.IsInfinity(titleWidth) || titleWidth <= 0 ||
                double.IsNaN(titleHeight) || double.IsInfinity(titleHeight) || titleHeight <= 0)
            {
                return finalSize;
            }
            #endregion

            #region 定位项控件的位置
            // Children are placed in InternalChildren order, starting from _childOffset set by the
            // last measure. Each child advances one tile along its line, and after _childLineWidth
            // children the next line starts at 0 on the cross axis.
            var _childSize = new Size(titleWidth, titleHeight);
            for (int i = 0; i < internalChildren.Count; i++)
            {
                var child = internalChildren[i];
                var childPos = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));

                child.Arrange(new Rect(childOffset, _childSize));
                ++childLineOffset;

                // With 3 per row and 100x50 tiles in Horizontal mode, children land at (0,y),
                // (100,y), (200,y) and then (0,y+50).
                if (childLineOffset >= _childLineWidth)
                {
                    if (orientation == Orientation.Vertical)
                    {
                        childOffset = new Point(childOffset.X + titleWidth, 0);
                    }
                    else
                    {
                        childOffset = new Point(0, childOffset.Y + titleHeight);
                    }
                    childLineOffset = 0;
                }
                else
                {
                    if (orientation == Orientation.Vertical)
                    {
                        childOffset.Y += titleHeight;
                    }
                    else
                    {
                        childOffset.X += titleWidth;
                    }
                }

                //延迟显示
                if (!_isDisplayAnimationStarted && itemDisplayDelay > 0)
                {
                    // Applies only on the first arrange that has children: child i is hidden and
                    // shown after (i+1) times the delay, so with the default 0.1 s the third child
                    // appears after 0.3 s.
                    DelayDisplayChild(child, (i + 1) * itemDisplayDelay);
                }
            }

            // Never reset, so later arranges and newly realized children appear at once.
            if (internalChildren.Count > 0)
                _isDisplayAnimationStarted = true;
            #endregion

            return finalSize;
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Removing, replacing or moving items drops the affected realized containers at their
            // generator position, and the next measure creates them again.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }

            // A change in count can change this panel's line count and so its size inside the
            // parent panel, which is asked to remeasure; Replace and Move leave the count
            // unchanged.
            if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Reset)
            {
                if (_parentComponentPanel != null)
                {
                    _parentComponentPanel.InvalidateMeasure();
                }
            }
        }
        #endregion

        private void KeyboardFocusChangedHandler(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Runs whenever focus moves anywhere under this panel, but acts only when focus lands
            // directly on one of the realized containers.
            if (!IsKeyboardFocusWithin)
                return;

            if (_parentComponentPanel == null)
                return;

            var internalChildren = InternalChildren;

            // 获取获得焦点的UIElement
            FrameworkElement child = null;

            foreach (UIElement p in internalChildren)
            {
                if (p == e.NewFocus)
                {
                    child = p as FrameworkElement;
                    break;
                }
            }

            if (child == null)
                return;

            // 获取UIElement坐标
            var position = child.TransformToAncestor(_parentComponentPanel).Transform(new Point(0, 0));

            // 计算位移
            double offset = 0;

            // The position is the tile's top-left relative to the parent panel. A tile above the
            // top scrolls up by its negative overshoot, and a tile past the bottom scrolls down by
            // the part below the viewport: top 260, height 80 and viewport 300 give +40.
            if (position.Y < 0)
            {
                offset = position.Y;
            }
            else if (position.Y + child.ActualHeight > _parentComponentPanel.ViewPortHeight)
            {
                offset = position.Y + child.ActualHeight - _parentComponentPanel.ViewPortHeight;

                // A tile taller than the viewport would lose its top, so it is aligned to its top
                // instead.
                if (position.Y - offset < 0)
                {
                    offset = position.Y;
                }
            }
            else
            {
                return;
            }

            // Only the parent's vertical offset changes; this panel's own scroll offset stays as
            // it is.
            _parentComponentPanel.ManualSetLogicVerticalOffset(_parentComponentPanel.LogicVerticalOffset + offset);
        }

        private void VirtualizingTitlePanel_Loaded(object sender, RoutedEventArgs e)
        {
            // 查找父ComponentPanel
            var p = VisualTreeHelper.GetParent(this) as UIElement;

            // Walks up to the nearest VirtualizingComponentPanel ancestor; without one, focus
            // scrolling and parent remeasuring stay off.
            while (p != null)
            {
                if (p is VirtualizingComponentPanel)
                {
                    _parentComponentPanel = p as VirtualizingComponentPanel;
                    break;
                }
                else
                {
                    p = VisualTreeHelper.GetParent(p) as UIElement;
                }
            }
        }

        private async void DelayDisplayChild(UIElement child, double seconds)
        {
            // Hidden keeps the child's layout slot, so neighbours do not shift when it appears;
            // the method returns at the await, and visibility is set back on the UI thread after
            // the delay.
            child.Visibility = Visibility.Hidden;
            await Task.Delay(TimeSpan.FromSeconds(seconds));
            child.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 清理已经不显示的项
        /// </summary>
        /// <param name="firstVisibleItemIndex">在视觉元素集合中第1个项元素的下标</param>
        /// <param name="lastVisibleItemIndex">在视觉元素集合中最后1个项元素的下标</param>
        private void CleanUpItems(int firstVisibleItemIndex, int lastVisibleItemIndex)
        {
            UIElementCollection children = InternalChildren;
            var generator = ItemContainerGenerator;

            // Iterates from the end, so removing a child does not shift positions that are still
            // to be visited.
            for (var i = children.Count - 1; i >= 0; i--)
            {
                var childGeneratorPos = new GeneratorPosition(i, 0);
                var itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);

                if (itemIndex < firstVisibleItemIndex || itemIndex > lastVisibleItemIndex)
                {
                    // Uses the same position for the generator and the child collection, keeping
                    // the two in step.
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        #region IScrollInfo Memebers
        /// <summary>
        /// Stored for the ScrollViewer; the panel's own scrolling logic never reads these flags.
        /// </summary>
        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewPort.Height; }
        }

        public double ViewportWidth
        {
            get { return _viewPort.Width; }
        }

        public double HorizontalOffset
        {
            get { return _offset.X; }
        }

        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public void LineDown()
        {
            // One step is WheelScrollLines times 20, which gives 60 at the usual setting of 3.
            SetVerticalOffset(_offset.Y + SystemParameters.WheelScrollLines * 20); // 模拟一行20像素
        }

        public void LineLeft()
        {
            SetHorizontalOffset(_offset.X - SystemParameters.WheelScrollLines * 20); // 模拟一行20像素
        }

        public void LineRight()
        {
            SetHorizontalOffset(_offset.X + SystemParameters.WheelScrollLines * 20); // 模拟一行20像素
        }

        public void LineUp()
        {
            SetVerticalOffset(_offset.Y - SystemParameters.WheelScrollLines * 20); // 模拟一行20像素
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // Returns the rectangle unchanged and does not scroll; focused tiles are brought into
            // view through KeyboardFocusChangedHandler instead.
            return rectangle;
        }

        public void MouseWheelDown()
        {
            // The wheel scrolls along the axis the lines stack on: horizontally in Vertical mode
            // and vertically in Horizontal mode, and both down and right move forward.
            if (Orientation == Orientation.Vertical)
                LineRight();
            else
                LineDown();
        }

        public void MouseWheelLeft()
        {
            if (Orientation == Orientation.Vertical)
                LineLeft();
            else
                LineUp();
        }

        public void MouseWheelRight()
        {
            if (Orientation == Orientation.Vertical)
                LineRight();
            else
                LineDown();
        }

        public void MouseWheelUp()
        {
            // Wheel up and wheel left both move backward on the same axis.
            if (Orientation == Orientation.Vertical)
                LineLeft();
            else
                LineUp();
        }

        public void PageDown()
        {
            // One page is one viewport, which on the scrolling axis equals the available size.
            SetVerticalOffset(_offset.Y + _viewPort.Height);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(_offset.X - _viewPort.Width);
        }

        public void PageRight()
        {
            SetHorizontalOffset(_offset.X + _viewPort.Width);
        }

        public void PageUp()
        {
            SetVerticalOffset(_offset.Y - _viewPort.Height);
        }

        public ScrollViewer ScrollOwner { get; set; }

        public void SetHorizontalOffset(double offset)
        {
            // Clamps to the range 0 to extent minus viewport: extent 1000, viewport 300 and offset
            // 800 become 700, and the offset is 0 whenever the content fits. Remeasuring then
            // realizes the newly visible items.
            if (offset < 0 || _viewPort.Width >= _extent.Width)
            {
                offset = 0;
            }
            else
            {
                if (offset + _viewPort.Width >= _extent.Width)
                {
                    offset = _extent.Width - _viewPort.Width;
                }
            }

            _offset.X = offset;
            InvalidateMeasure();
        }

        public void SetVerticalOffset(double offset)
        {
            // Same clamping on the vertical axis, so a negative offset becomes 0.
            if (offset < 0 || _viewPort.Height >= _extent.Height)
            {
                offset = 0;
            }
            else
            {
                if (offset + _viewPort.Height >= _extent.Height)
                {
                    offset = _extent.Height - _viewPort.Height;
                }
            }

            _offset.Y = offset;
            InvalidateMeasure();
        }
        #endregion
    }
}
