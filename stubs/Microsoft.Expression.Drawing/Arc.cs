// Stand-in for the Blend SDK's Microsoft.Expression.Shapes.Arc: the part of the ellipse inscribed in the shape's
// box from StartAngle to EndAngle (degrees, clockwise from 12 o'clock), drawn with the shape's Stroke, or as a band
// ArcThickness wide filled with Fill.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Expression.Shapes
{
    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        static Arc()
        {
            StretchProperty.OverrideMetadata(typeof(Arc), new FrameworkPropertyMetadata(Stretch.Fill));
        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>
        /// This stub has no ArcThicknessUnit, so ArcThickness is always taken in pixels, while
        /// Blend's Arc can also read it as a proportion of the shape's size when ArcThicknessUnit
        /// is Percent.
        /// </summary>
        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width, double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double half = StrokeThickness / 2;
                Rect box = new Rect(half, half, Math.Max(0, RenderSize.Width - StrokeThickness), Math.Max(0, RenderSize.Height - StrokeThickness));
                double sweep = EndAngle - StartAngle;
                if (box.Width <= 0 || box.Height <= 0 || sweep == 0)
                    return Geometry.Empty;
                if (Math.Abs(sweep) >= 360)
                {
                    var ellipse = new EllipseGeometry(box);
                    if (ArcThickness <= 0)
                        return ellipse;
                    Rect inner = box;
                    inner.Inflate(-Math.Min(ArcThickness, box.Width / 2), -Math.Min(ArcThickness, box.Height / 2));
                    return new CombinedGeometry(GeometryCombineMode.Exclude, ellipse, new EllipseGeometry(inner));
                }

                var figure = new PathFigure { StartPoint = PointAt(box, StartAngle), IsClosed = ArcThickness > 0, IsFilled = ArcThickness > 0 };
                figure.Segments.Add(new ArcSegment(PointAt(box, EndAngle), new Size(box.Width / 2, box.Height / 2), 0,
                    Math.Abs(sweep) > 180, sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
                if (ArcThickness > 0)
                {
                    Rect inner = box;
                    inner.Inflate(-Math.Min(ArcThickness, box.Width / 2), -Math.Min(ArcThickness, box.Height / 2));
                    figure.Segments.Add(new LineSegment(PointAt(inner, EndAngle), true));
                    figure.Segments.Add(new ArcSegment(PointAt(inner, StartAngle), new Size(inner.Width / 2, inner.Height / 2), 0,
                        Math.Abs(sweep) > 180, sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true));
                }
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private static Point PointAt(Rect box, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(box.X + box.Width / 2 + Math.Sin(radians) * box.Width / 2, box.Y + box.Height / 2 - Math.Cos(radians) * box.Height / 2);
        }
    }
}
