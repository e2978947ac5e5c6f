/*
 * Draws one guide tip as an adorner. OnRender paints MaskBrush over the whole adorner layer, with
 * a hole cut out over the adorned element. A Border, which is the adorner's only visual child,
 * shows Content and takes its brushes from the adorner by binding. ArrangeOverride places that
 * Border outside the element on the Position side, aligns it along that side with Alignment, and
 * then shifts it by LeftOffset and TopOffset. Properties that change the tip's place are
 * registered with AffectsArrange, and MaskBrush with AffectsRender, so setting them updates the
 * adorner without any other call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Focuses the adorned element: covers the rest of the adorner layer with MaskBrush and shows Content in a
    /// bordered tip on the Position side of the element, placed along that side by Alignment and moved by the offsets.
    /// </summary>
    public class FocusTipAdorner : Adorner
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(FocusTipAdorner), new PropertyMetadata(null));

        /// <summary>
        /// AffectsArrange makes a change here run ArrangeOverride again, which moves the tip.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(TipPositions), typeof(FocusTipAdorner),
            new FrameworkPropertyMetadata(TipPositions.Bottom, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            nameof(Alignment), typeof(TipAlignments), typeof(FocusTipAdorner),
            new FrameworkPropertyMetadata(TipAlignments.Center, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty LeftOffsetProperty = DependencyProperty.Register(
            nameof(LeftOffset), typeof(double), typeof(FocusTipAdorner),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty TopOffsetProperty = DependencyProperty.Register(
            nameof(TopOffset), typeof(double), typeof(FocusTipAdorner),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// These brushes need no layout or render flag, because they reach _tip by binding and the
        /// Border redraws itself when they change.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            nameof(Background), typeof(Brush), typeof(FocusTipAdorner), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
            nameof(BorderBrush), typeof(Brush), typeof(FocusTipAdorner), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register(
            nameof(BorderThickness), typeof(Thickness), typeof(FocusTipAdorner), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// AffectsRender makes OnRender run again, so the mask is redrawn when the brush changes.
        /// </summary>
        public static readonly DependencyProperty MaskBrushProperty = DependencyProperty.Register(
            nameof(MaskBrush), typeof(Brush), typeof(FocusTipAdorner),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The only visual child. The adorner's own OnRender draws the mask, which WPF renders
        /// beneath its children, so the tip appears above the mask.
        /// </summary>
        private readonly Border _tip;

        public FocusTipAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            var presenter = new ContentPresenter();
            // The binding source is the adorner itself, so Content flows through without any
            // DataContext.
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Content)) { Source = this });

            _tip = new Border { Child = presenter };
            _tip.SetBinding(Border.BackgroundProperty, new Binding(nameof(Background)) { Source = this });
            _tip.SetBinding(Border.BorderBrushProperty, new Binding(nameof(BorderBrush)) { Source = this });
            _tip.SetBinding(Border.BorderThicknessProperty, new Binding(nameof(BorderThickness)) { Source = this });
            // Registers _tip for rendering and hit testing. VisualChildrenCount and GetVisualChild
            // below must agree that it is the single child.
            AddVisualChild(_tip);
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public TipPositions Position
        {
            get { return (TipPositions)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public TipAlignments Alignment
        {
            get { return (TipAlignments)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        public double LeftOffset
        {
            get { return (double)GetValue(LeftOffsetProperty); }
            set { SetValue(LeftOffsetProperty, value); }
        }

        public double TopOffset
        {
            get { return (double)GetValue(TopOffsetProperty); }
            set { SetValue(TopOffsetProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Brush MaskBrush
        {
            get { return (Brush)GetValue(MaskBrushProperty); }
            set { SetValue(MaskBrushProperty, value); }
        }

        protected override int VisualChildrenCount => 1;

        /// <summary>
        /// The index is ignored, because with a count of one the only valid index is 0.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _tip;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Measured with unlimited space so the tip takes its natural size; ArrangeOverride
            // reads that size from DesiredSize.
            _tip.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The adorner itself takes the element's size, so its origin is the element's top-left
            // corner.
            return AdornedElement.RenderSize;
        }

        /// <summary>
        /// Coordinates are relative to the element, so negative values place the tip above or to
        /// the left of it. For example, with a 200x40 target, a 120x30 tip, Bottom and Center: y =
        /// 40 and x = (200 - 120) / 2 = 40, and a LeftOffset of 5 moves the tip to (45, 40).
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var target = AdornedElement.RenderSize;
            var tip = _tip.DesiredSize;
            double x, y;

            if (Position == TipPositions.Left || Position == TipPositions.Right)
            {
                x = Position == TipPositions.Left ? -tip.Width : target.Width;
                // Only Top and Bottom are checked here; Left, Right or any other value centres the
                // tip vertically.
                y = Alignment == TipAlignments.Top ? 0
                    : Alignment == TipAlignments.Bottom ? target.Height - tip.Height
                    : (target.Height - tip.Height) / 2;
            }
            else
            {
                y = Position == TipPositions.Top ? -tip.Height : target.Height;
                // Only Left and Right are checked here; Top, Bottom or any other value centres the
                // tip horizontally.
                x = Alignment == TipAlignments.Left ? 0
                    : Alignment == TipAlignments.Right ? target.Width - tip.Width
                    : (target.Width - tip.Width) / 2;
            }

            _tip.Arrange(new Rect(new Point(x + LeftOffset, y + TopOffset), tip));
            return finalSize;
        }

        /// <summary>
        /// No mask is drawn when MaskBrush is null or the adorner has no UIElement parent to
        /// measure.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var layer = VisualTreeHelper.GetParent(this) as UIElement;
            // The parent is the adorner layer. This transform maps the layer's coordinates into
            // the adorner's own coordinates.
            var toAdorner = layer?.TransformToDescendant(this);
            if (MaskBrush == null || toAdorner == null)
            {
                return;
            }

            // The layer's bounds in adorner coordinates. For example, with the adorner at (100,
            // 50) inside an 800x600 layer, the area is (-100, -50, 800, 600), so the mask reaches
            // every edge of the layer.
            var area = toAdorner.TransformBounds(new Rect(layer.RenderSize));
            // Excluding the element's rectangle leaves a hole, so the element stays visible
            // through the mask.
            var mask = new CombinedGeometry(GeometryCombineMode.Exclude,
                new RectangleGeometry(area),
                new RectangleGeometry(new Rect(AdornedElement.RenderSize)));
            drawingContext.DrawGeometry(MaskBrush, null, mask);
        }
    }
}
