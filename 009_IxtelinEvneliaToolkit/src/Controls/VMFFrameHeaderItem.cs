/*
 * A header counts as clicked only when the left button goes down and comes back up on the same
 * item. The down press captures the mouse; the release frees it and reports the item to the owning
 * VMFFrame if the pointer is still inside the item's bounds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// 导航条项的容器, DataContext为对应的VMFFrameItem; 点击时交由所属VMFFrame处理
    /// </summary>
    public class VMFFrameHeaderItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected),
            typeof(bool),
            typeof(VMFFrameHeaderItem),
            new PropertyMetadata(false));

        private readonly VMFFrame _frame;

        static VMFFrameHeaderItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VMFFrameHeaderItem), new FrameworkPropertyMetadata(typeof(VMFFrameHeaderItem)));
        }

        public VMFFrameHeaderItem(VMFFrame frame)
        {
            _frame = frame;
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Capture makes the button-up arrive here even when the button is released outside the
            // item.
            CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // False when capture was lost before the release; then no click is reported.
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                // Releasing outside the item cancels the click.
                if (new Rect(0, 0, ActualWidth, ActualHeight).Contains(e.GetPosition(this)))
                {
                    _frame.OnHeaderItemClicked(this);
                }
            }
        }
    }
}
