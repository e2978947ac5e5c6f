/*
 * Holds the settings for one guide step as dependency properties and draws nothing. The
 * constructor collapses the element, so placing it in a layout takes no space. Apart from Target,
 * its properties have the same names and types as FocusTipAdorner's, one for one, so each one can
 * be bound to its counterpart on the adorner. None of them has layout flags in its metadata;
 * re-arranging and redrawing happen on the adorner, whose Position, Alignment, offset and
 * MaskBrush properties carry those flags.
 */
using System.Windows;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// One step of a FeatureGuidePage: the tip Content shown beside Target, with its place and look.
    /// It shows nothing itself; FeatureGuidePage binds a FocusTipAdorner to it.
    /// </summary>
    public class FeatureGuideItem : FrameworkElement
    {
        /// <summary>
        /// Any object; FocusTipAdorner shows it through a ContentPresenter inside its bordered tip.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(FeatureGuideItem), new PropertyMetadata(null));

        /// <summary>
        /// The element the step points at. It is typed UIElement because an adorner can only be
        /// built for a UIElement.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(
            nameof(Target), typeof(UIElement), typeof(FeatureGuideItem), new PropertyMetadata(null));

        /// <summary>
        /// The side of Target where the tip is placed; the default is below it.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(TipPositions), typeof(FeatureGuideItem), new PropertyMetadata(TipPositions.Bottom));

        /// <summary>
        /// Which Alignment values take effect depends on Position. Left and Right use Top and
        /// Bottom, Top and Bottom use Left and Right, and any other value centres the tip.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            nameof(Alignment), typeof(TipAlignments), typeof(FeatureGuideItem), new PropertyMetadata(TipAlignments.Center));

        /// <summary>
        /// Added to the computed x after placement, in device-independent units; negative values
        /// move the tip left.
        /// </summary>
        public static readonly DependencyProperty LeftOffsetProperty = DependencyProperty.Register(
            nameof(LeftOffset), typeof(double), typeof(FeatureGuideItem), new PropertyMetadata(0.0));

        /// <summary>
        /// Added to the computed y after placement; negative values move the tip up.
        /// </summary>
        public static readonly DependencyProperty TopOffsetProperty = DependencyProperty.Register(
            nameof(TopOffset), typeof(double), typeof(FeatureGuideItem), new PropertyMetadata(0.0));

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            nameof(Background), typeof(Brush), typeof(FeatureGuideItem), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
            nameof(BorderBrush), typeof(Brush), typeof(FeatureGuideItem), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register(
            nameof(BorderThickness), typeof(Thickness), typeof(FeatureGuideItem), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// With null, FocusTipAdorner draws no mask and the rest of the window stays uncovered.
        /// </summary>
        public static readonly DependencyProperty MaskBrushProperty = DependencyProperty.Register(
            nameof(MaskBrush), typeof(Brush), typeof(FeatureGuideItem), new PropertyMetadata(null));

        public FeatureGuideItem()
        {
            // Collapsed, so the element is neither measured nor drawn, while its properties still
            // work as binding sources.
            Visibility = Visibility.Collapsed;
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public UIElement Target
        {
            get { return (UIElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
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
    }
}
