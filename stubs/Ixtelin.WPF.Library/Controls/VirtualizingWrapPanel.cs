// Stand-in for Ixtelin.WPF.Library's VirtualizingWrapPanel (WPF only): lays its children out in lines like a WrapPanel,
// along its Orientation, wrapping when a line is full (no item virtualization).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.WPF.Library.Controls
{
    public class VirtualizingWrapPanel : VirtualizingPanel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation),
            typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return Layout(availableSize, false);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Layout(finalSize, true);
            return finalSize;
        }

        // Works in (u, v): u along the Orientation, v across it.
        private Size Layout(Size size, bool arrange)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double limit = horizontal ? size.Width : size.Height;
            double u = 0, v = 0, lineV = 0, maxU = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (!arrange)
                {
                    child.Measure(size);
                }
                double cu = horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                double cv = horizontal ? child.DesiredSize.Height : child.DesiredSize.Width;
                if (u > 0 && u + cu > limit)
                {
                    v += lineV;
                    u = 0;
                    lineV = 0;
                }
                if (arrange)
                {
                    child.Arrange(horizontal ? new Rect(u, v, cu, cv) : new Rect(v, u, cv, cu));
                }
                u += cu;
                lineV = Math.Max(lineV, cv);
                maxU = Math.Max(maxU, u);
            }
            v += lineV;
            return horizontal ? new Size(maxU, v) : new Size(v, maxU);
        }
    }
}
