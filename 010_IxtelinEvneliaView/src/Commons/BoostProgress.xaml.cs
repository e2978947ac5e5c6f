/*
 * Draws a boost gauge: a main arc with a percentage label, plus two smaller progress controls with
 * counters for memory and suspended processes. The public progress properties hold target values.
 * When the control is loaded and IsAnimationEnabled is true, each change starts a storyboard that
 * eases the shown value toward the target; otherwise the shown value is set at once. The main
 * value passes through InnerMainProgress, whose change callback redraws the arc, label and
 * colours. The two secondary values animate the Progress of child controls directly. Each of the
 * three animations keeps its own storyboard field, and a new target stops the running storyboard
 * before starting another.
 */
namespace Ixtelin.Evnelia.View.Commons
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for BoostProgress.xaml
    /// </summary>
    public partial class BoostProgress : UserControl
    {
        #region Fields
        public static readonly DependencyProperty MainProgressProperty = DependencyProperty.Register("MainProgress", typeof(double), typeof(BoostProgress),
            new PropertyMetadata(0.0, new PropertyChangedCallback(MainProgressChanged)));

        /// <summary>
        /// This is the value actually drawn, while MainProgress is only the target. The main
        /// storyboard animates this property, and its change callback repaints the gauge on every
        /// animated tick.
        /// </summary>
        public static readonly DependencyProperty InnerMainProgressProperty = DependencyProperty.Register("InnerMainProgress", typeof(double), typeof(BoostProgress),
            new PropertyMetadata(0.0, new PropertyChangedCallback(InnerMainProgressChanged)));

        public static readonly DependencyProperty FreeRAMProgressProperty = DependencyProperty.Register("FreeRAMProgress", typeof(double), typeof(BoostProgress),
            new PropertyMetadata(0.0, new PropertyChangedCallback(FreeRAMProgressChanged)));

        public static readonly DependencyProperty SuspendProcessesProgressProperty = DependencyProperty.Register("SuspendProcessesProgress", typeof(double), typeof(BoostProgress),
            new PropertyMetadata(0.0, new PropertyChangedCallback(SuspendProcessesProgressChanged)));

        public static readonly DependencyProperty FreedRAMProperty = DependencyProperty.Register("FreedRAM", typeof(int), typeof(BoostProgress),
            new PropertyMetadata(0, new PropertyChangedCallback(FreedRAMChanged)));

        public static readonly DependencyProperty SuspendedProcessesCountProperty = DependencyProperty.Register("SuspendedProcessesCount", typeof(int), typeof(BoostProgress),
            new PropertyMetadata(0, new PropertyChangedCallback(SuspendedProcessesCountChanged)));

        /// <summary>
        /// Defaults to Entering. WPF raises no change callback for a default value, so the
        /// constructor paints the status display itself.
        /// </summary>
        public static readonly DependencyProperty BoostStatusProperty = DependencyProperty.Register("BoostStatus", typeof(Ixtelin.Evnelia.ViewModel.Games.BoostStatuses), typeof(BoostProgress),
            new PropertyMetadata(Ixtelin.Evnelia.ViewModel.Games.BoostStatuses.Entering, new PropertyChangedCallback(BoostStatusChanged)));

        /// <summary>
        /// Read only at the moment a progress value changes. Switching it has no effect on a
        /// storyboard that is already running.
        /// </summary>
        public static readonly DependencyProperty IsAnimationEnabledProperty = DependencyProperty.Register("IsAnimationEnabled", typeof(bool), typeof(BoostProgress), new PropertyMetadata(false));

        /// <summary>
        /// Holds the running storyboard for each animated value, or null when idle. It is kept so
        /// that a newer target can stop it and so its Completed handler can be detached.
        /// </summary>
        private Storyboard _ramAnimation;
        private Storyboard _processesAnimation;
        private Storyboard _mainAnimation;
        #endregion

        #region Properties

        public double MainProgress
        {
            get { return (double)GetValue(MainProgressProperty); }
            set { SetValue(MainProgressProperty, value); }
        }

        private static void MainProgressChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as BoostProgress).OnMainProgressChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Before the control is loaded, or with animation off, the value is copied straight to
        /// InnerMainProgress, so the gauge jumps instead of easing.
        /// </summary>
        private void OnMainProgressChanged(double oldValue, double newValue)
        {
            if (this.IsLoaded && IsAnimationEnabled)
            {
                this.ExecuteMainAnimation(newValue);                
            }
            else
            {
                this.InnerMainProgress = newValue;
            }
        }

        public double InnerMainProgress
        {
            get { return (double)GetValue(InnerMainProgressProperty); }
            set { SetValue(InnerMainProgressProperty, value); }
        }

        private static void InnerMainProgressChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as BoostProgress).OnInnerMainProgressChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnInnerMainProgressChanged(double oldValue, double newValue)
        {
            this.SetMainProgressDisplay(newValue);
        }

        public double FreeRAMProgress
        {
            get { return (double)GetValue(FreeRAMProgressProperty); }
            set { SetValue(FreeRAMProgressProperty, value); }
        }

        private static void FreeRAMProgressChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as BoostProgress).OnFreeRAMProgressChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Makes the same choice as the main value, except that the animation targets the Progress
        /// property of the RAMProgress child rather than a property of this control.
        /// </summary>
        private void OnFreeRAMProgressChanged(double oldValue, double newValue)
        {
            if (this.IsLoaded && IsAnimationEnabled)
            {
                this.ExecuteRAMAnimation(newValue);
            }
            else
            {
                this.RAMProgress.Progress = newValue;
            }
        }

        public double SuspendProcessesProgress
        {
            get { return (double)GetValue(SuspendProcessesProgressProperty); }
            set { SetValue(SuspendProcessesProgressProperty, value); }
        }

        private static void SuspendProcessesProgressChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as BoostProgress).OnSuspendProcessesProgressChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Mirrors the RAM case, but for the ProcessesProgress child.
        /// </summary>
        private void OnSuspendProcessesProgressChanged(double oldValue, double newValue)
        {
            if (this.IsLoaded && IsAnimationEnabled)
            {
                this.ExecuteProcessesAnimation(newValue);
            }
            else
            {
                this.ProcessesProgress.Progress = newValue;
            }
        }

        public int FreedRAM
        {
            get { return (int)GetValue(FreedRAMProperty); }
            set { SetValue(FreedRAMProperty, value); }
        }

        private static void FreedRAMChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as BoostProgress).OnFreedRAMChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Shows the raw integer with no unit or formatting; SuspendedProcessesCount is shown the
        /// same way.
        /// </summary>
        private void OnFreedRAMChanged(int oldValue, int newValue)
        {
            this.RAMText.Text = newValue.ToString();
        }

        public int SuspendedProcessesCount
        {
            get { return (int)GetValue(SuspendedProcessesCountProperty); }
            set { SetValue(SuspendedProcessesCountProperty, value); }
        }

        private static void SuspendedProcessesCountChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as BoostProgress).OnSuspendedProcessesCountChanged((int)e.OldValue, (int)e.NewValue);
        }

        private void OnSuspendedProcessesCountChanged(int oldValue, int newValue)
        {
            this.ProcessesText.Text = newValue.ToString();
        }

        public Ixtelin.Evnelia.ViewModel.Games.BoostStatuses BoostStatus
        {
            get { return (Ixtelin.Evnelia.ViewModel.Games.BoostStatuses)GetValue(BoostStatusProperty); }
            set { SetValue(BoostStatusProperty, value); }
        }

        private static void BoostStatusChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as BoostProgress).OnBoostStatusChanged((Ixtelin.Evnelia.ViewModel.Games.BoostStatuses)e.OldValue, (Ixtelin.Evnelia.ViewModel.Games.BoostStatuses)e.NewValue);
        }

        private void OnBoostStatusChanged(Ixtelin.Evnelia.ViewModel.Games.BoostStatuses oldValue, Ixtelin.Evnelia.ViewModel.Games.BoostStatuses newValue)
        {
            this.SetBoostStatusDisplay(newValue);
        }

        public bool IsAnimationEnabled
        {
            get { return (bool)GetValue(IsAnimationEnabledProperty); }
            set { SetValue(IsAnimationEnabledProperty, value); }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Shared by the labels: white for normal text, full green for the boost label at 100
        /// percent, and dark grey for titles of disabled sections.
        /// </summary>
        private SolidColorBrush NormalForeground = new SolidColorBrush(Colors.White);
        private SolidColorBrush HighlightForeground = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
        private SolidColorBrush DisableForeground = new SolidColorBrush(Color.FromArgb(255, 38, 38, 38));
        #endregion

        #region Public Methods

        /// <summary>
        /// Change callbacks run only when a value changes, so the default values never reach the
        /// visuals and the zero state is drawn here by hand. The literal 0 converts to whichever
        /// BoostStatuses member has the value zero.
        /// </summary>
        public BoostProgress()
        {
            InitializeComponent();
            this.SetMainProgressDisplay(0);
            this.SetBoostStatusDisplay(0);
            this.RAMProgress.Progress = 0;
            this.ProcessesProgress.Progress = 0;
            this.RAMText.Text = "0";
            this.ProcessesText.Text = "0";
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only the Entered status enables the memory and process sections. Any other status dims
        /// both titles, shows the disable overlays, and hides the counters with opacity 0 so the
        /// layout does not shift.
        /// </summary>
        private void SetBoostStatusDisplay(Ixtelin.Evnelia.ViewModel.Games.BoostStatuses value)
        {
            if (value == Ixtelin.Evnelia.ViewModel.Games.BoostStatuses.Entered)
            {
                this.RAMTitle.Foreground = this.NormalForeground;
                this.RAMText.Opacity = 1;
                this.RAMDisable.Visibility = System.Windows.Visibility.Collapsed;

                this.ProcessesTitle.Foreground = this.NormalForeground;
                this.ProcessesText.Opacity = 1;
                this.ProcesscesDisable.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.RAMTitle.Foreground = this.DisableForeground;
                this.RAMText.Opacity = 0;
                this.RAMDisable.Visibility = System.Windows.Visibility.Visible;

                this.ProcessesTitle.Foreground = this.DisableForeground;
                this.ProcessesText.Opacity = 0;
                this.ProcesscesDisable.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void SetMainProgressDisplay(double value)
        {
            // The arc uses value/100 clamped to 0..1, while the label uses the unclamped value
            // truncated toward zero. So 99.9 shows "99%", and 150 shows "150%" with a full arc.
            var percent = Math.Max(0, Math.Min(1, value / 100));
            var brush = GetProgressBrush(value);
            this.Logo.Fill = brush;
            // At full progress the arc ends 116 degrees past its start; at 50 it ends 58 degrees
            // past StartAngle.
            this.MainProgressCicle.EndAngle = this.MainProgressCicle.StartAngle + 116 * percent;
            this.BoostText.Text = string.Format("{0}%", (int)value);
            // Percent reaches exactly 1 only for values of 100 or more, so only those turn the
            // label and title green.
            this.BoostText.Foreground = (percent == 1) ? this.HighlightForeground : this.NormalForeground;  
            this.BoostTitle.Foreground = this.BoostText.Foreground;
        }

        private void ExecuteMainAnimation(double value)
        {
            if (_mainAnimation != null)
            {
                // Reading the property returns the current animated value. Storing it as the local
                // value means that removing the old storyboard leaves the gauge where it is,
                // instead of snapping back to the older base value.
                this.InnerMainProgress = this.InnerMainProgress;
                _mainAnimation.Completed -= MainAnimation_Completed;
                _mainAnimation.Remove(this);
                _mainAnimation = null;
            }
            // The new storyboard starts from wherever the gauge now is, and its duration depends
            // on the distance left to travel.
            _mainAnimation = CreateProgressAnimation(this.InnerMainProgress, value, "InnerMainProgress");
            _mainAnimation.Completed += MainAnimation_Completed;
            // Beginning with isControllable true is what lets Remove stop the storyboard later.
            // With no explicit target, the animation applies to this control's InnerMainProgress.
            _mainAnimation.Begin(this, true);
        }

        private void MainAnimation_Completed(object sender, EventArgs e)
        {
            // Copies the latest target into the base value before removing the storyboard; the
            // target is read now, not when the animation started. Removing the storyboard drops
            // the held end value, so without this copy the property would fall back to its
            // previous base value.
            this.InnerMainProgress = this.MainProgress;
            _mainAnimation.Completed -= MainAnimation_Completed;
            _mainAnimation.Remove(this);
            _mainAnimation = null;
        }

        private void ExecuteProcessesAnimation(double value)
        {
            if (_processesAnimation != null)
            {
                // Uses the same hand-off as the main animation: the child's animated Progress is
                // frozen into its local value before the storyboard is removed.
                this.ProcessesProgress.Progress = this.ProcessesProgress.Progress;
                _processesAnimation.Completed -= ProcessesAnimation_Completed;
                _processesAnimation.Remove(this.ProcessesProgress);
                _processesAnimation = null;
            }
            _processesAnimation = CreateProgressAnimation(this.ProcessesProgress.Progress, value, "Progress");
            _processesAnimation.Completed += ProcessesAnimation_Completed;
            // The storyboard is begun on the child control, so the path Progress resolves on
            // ProcessesProgress, and Remove must be given that same object.
            _processesAnimation.Begin(this.ProcessesProgress, true);
        }

        private void ProcessesAnimation_Completed(object sender, EventArgs e)
        {
            // Writes the current SuspendProcessesProgress target as the child's base value, so
            // nothing jumps back when the storyboard is removed.
            this.ProcessesProgress.Progress = SuspendProcessesProgress;
            _processesAnimation.Completed -= ProcessesAnimation_Completed;
            _processesAnimation.Remove(this.ProcessesProgress);
            _processesAnimation = null;
        }

        private void ExecuteRAMAnimation(double value)
        {
            if (_ramAnimation != null)
            {
                // Freezes the in-flight RAM value before the old storyboard is removed, as in the
                // processes case.
                this.RAMProgress.Progress = this.RAMProgress.Progress;
                _ramAnimation.Completed -= RamAnimation_Completed;
                _ramAnimation.Remove(this.RAMProgress);
                _ramAnimation = null;
            }
            _ramAnimation = CreateProgressAnimation(this.RAMProgress.Progress, value, "Progress");
            _ramAnimation.Completed += RamAnimation_Completed;
            _ramAnimation.Begin(this.RAMProgress, true);
        }
        private void RamAnimation_Completed(object sender, EventArgs e)
        {
            // Writes the current FreeRAMProgress target as the base value before removal, for the
            // same reason as the main animation.
            this.RAMProgress.Progress = FreeRAMProgress;
            _ramAnimation.Completed -= RamAnimation_Completed;
            _ramAnimation.Remove(this.RAMProgress);
            _ramAnimation = null;
        }

        /// <summary>
        /// Builds a storyboard with a single DoubleAnimation that has only a To value, so it starts
        /// from the property's current value. startProgress is used only to work out the duration.
        /// </summary>
        private static Storyboard CreateProgressAnimation(double startProgress, double endProgress, string propertyPath)
        {
            // Duration is the distance divided by 100, in seconds, clamped to 0.2..1. Going from 0
            // to 30 takes 0.3 s; 0 to 10 is raised to 0.2 s; 0 to 150 is capped at 1 s.
            var animationSpan = Math.Min(1, Math.Max(0.2, Math.Abs(endProgress - startProgress) / 100 * 1));
            var storyboard = new Storyboard();
            // HoldEnd keeps the end value after completion until the Completed handler stores it
            // as the base value and removes the storyboard.
            var animation = new DoubleAnimation(endProgress, new System.Windows.Duration(TimeSpan.FromSeconds(animationSpan)), FillBehavior.HoldEnd);
            Storyboard.SetTargetProperty(animation, new PropertyPath(propertyPath));
            animation.EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseInOut };
            storyboard.Children.Add(animation);
            return storyboard;
        }

        /// <summary>
        /// Blends from green toward orange as progress rises: red grows from 0 to 255, green falls
        /// from 255 to 162, and blue stays 0. At 0 the colour is (0,255,0); at 50 it is (127,208,0)
        /// after byte truncation; at 100 and above it is (255,162,0).
        /// </summary>
        private static SolidColorBrush GetProgressBrush(double value)
        {
            var percent = Math.Max(0, Math.Min(1, value / 100));
            return new SolidColorBrush(Color.FromArgb(255, (byte) (percent * 255), (byte) (255 - percent * 93), 0));
        }
        #endregion
    }
}
