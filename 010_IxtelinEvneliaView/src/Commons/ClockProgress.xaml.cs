/*
 * Shows a 0 to 100 progress value as an arc that sweeps a full circle, plus eight marks that turn
 * green one by one. Changing Progress redraws through SetProgressDisplay. The arc and marks are
 * looked up by name in OnApplyTemplate, and drawing skips any part that was not found. A Progress
 * set before the template is applied therefore draws nothing until OnApplyTemplate repaints with
 * the current value.
 */
namespace Ixtelin.Evnelia.View.Commons
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Microsoft.Expression.Shapes;

    /// <summary>
    /// Interaction logic for ClockProgress.xaml
    /// </summary>
    public partial class ClockProgress : UserControl
    {
        #region Fields

        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(ClockProgress),
            new PropertyMetadata(0.0, new PropertyChangedCallback(ProgressChanged)));
        /// <summary>
        /// These are template parts looked up in OnApplyTemplate. Each stays null if the template
        /// has no element of that name and type.
        /// </summary>
        private Arc Circle;
        private Rectangle S;
        private Rectangle SW;
        private Rectangle W;
        private Rectangle NW;
        private Rectangle N;
        private Rectangle NE;
        private Rectangle E;
        private Rectangle SE;

        #endregion

        #region Properties

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        private static void ProgressChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as ClockProgress).OnProgressChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnProgressChanged(double oldValue, double newValue)
        {
            this.SetProgressDisplay(newValue);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Colour of an unlit mark; HighlightBrush is the lit colour.
        /// </summary>
        private SolidColorBrush NormalBrush = new SolidColorBrush(Color.FromArgb(255, 17, 17, 17));
        private SolidColorBrush HighlightBrush = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
        #endregion

        #region Public Methods

        public ClockProgress()
        {
            this.InitializeComponent();            
        }

        /// <summary>
        /// The final SetProgressDisplay call covers values set before the parts existed, because
        /// the change callback ran while they were still null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Circle = this.GetTemplateChild("Circle") as Arc;
            this.S = this.GetTemplateChild("S") as Rectangle;
            this.SW = this.GetTemplateChild("SW") as Rectangle;
            this.W = this.GetTemplateChild("W") as Rectangle;
            this.NW = this.GetTemplateChild("NW") as Rectangle;
            this.N = this.GetTemplateChild("N") as Rectangle;
            this.NE = this.GetTemplateChild("NE") as Rectangle;
            this.E = this.GetTemplateChild("E") as Rectangle;
            this.SE = this.GetTemplateChild("SE") as Rectangle;
            this.SetProgressDisplay(this.Progress);
        }
        #endregion

        #region Private Methods

        private void SetProgressDisplay(double value)
        {
            // Only the arc uses the clamped fraction. A value of 40 gives 0.4 and an arc ending
            // 144 degrees past StartAngle; values above 100 stop at a full 360.
            var percent = Math.Max(0, Math.Min(1, value / 100));
            if (this.Circle != null)
            {
                this.Circle.EndAngle = percent * 360 + this.Circle.StartAngle;
            }
            if (this.S != null)
            {
                // The marks compare the raw value against thresholds 12.5 apart, starting at 0,
                // using strict greater-than. At 30, S, SW and W are lit and NW is not. At exactly
                // 25, W stays dark, and at 0 or below no mark is lit.
                this.S.Fill = (value > 0) ? this.HighlightBrush : this.NormalBrush;
            }
            if (this.SW != null)
            {
                this.SW.Fill = (value > 12.5) ? this.HighlightBrush : this.NormalBrush;
            }
            if (this.W != null)
            {
                this.W.Fill = (value > 25) ? this.HighlightBrush : this.NormalBrush;
            }
            if (this.NW != null)
            {
                this.NW.Fill = (value > 37.5) ? this.HighlightBrush : this.NormalBrush;
            }
            if (this.N != null)
            {
                this.N.Fill = (value > 50) ? this.HighlightBrush : this.NormalBrush;
            }
            if (this.NE != null)
            {
                this.NE.Fill = (value > 62.5) ? this.HighlightBrush : this.NormalBrush;
            }
            if (this.E != null)
            {
                this.E.Fill = (value > 75) ? this.HighlightBrush : this.NormalBrush;
            }
            if (this.SE != null)
            {
                this.SE.Fill = (value > 87.5) ? this.HighlightBrush : this.NormalBrush;
            }
        }
        #endregion
    }
}
