// Stand-in for Ixtelin.WPF.Library's VirtualizingComponentPanel (WPF only): stacks its children vertically and shows them from a
// logical vertical offset, which child panels move with ManualSetLogicVerticalOffset to bring an item into view.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.WPF.Library.Controls
{
    public class VirtualizingComponentPanel : VirtualizingPanel
    {
        private double _extentHeight;

        public double LogicVerticalOffset { get; private set; }

        public double ViewPortHeight { get; private set; }

        public void ManualSetLogicVerticalOffset(double offset)
        {
            double maxOffset = Math.Max(0, _extentHeight - ViewPortHeight);
            LogicVerticalOffset = Math.Max(0, Math.Min(offset, maxOffset));
            InvalidateArrange();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var childConstraint = new Size(availableSize.Width, double.PositiveInfinity);
            double width = 0;
            double height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childConstraint);
                width = Math.Max(width, child.DesiredSize.Width);
                height += child.DesiredSize.Height;
            }
            _extentHeight = height;
            return new Size(width, double.IsInfinity(availableSize.Height) ? height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            ViewPortHeight = finalSize.Height;
            double top = -LogicVerticalOffset;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(0, top, finalSize.Width, child.DesiredSize.Height));
                top += child.DesiredSize.Height;
            }
            return finalSize;
        }
    }
}
