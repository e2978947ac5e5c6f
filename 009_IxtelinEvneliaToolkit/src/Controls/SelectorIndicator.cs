/*
 * Keeps a bar element lined up with the selected item of a linked Selector, and a track element
 * sized to span all its items. Positions come from adding up the item containers' actual sizes and
 * margins along the chosen axis. Setting TrackTarget subscribes to its SelectionChanged and
 * LayoutUpdated events, which recompute the bar's rectangle and play it through an ElementSprite
 * Script. OnApplyTemplate must store the template parts before InitIndicator can shape the bar,
 * and work waits for Loaded so that container sizes exist. The last animated offset and size are
 * kept so that repeated layout passes don't restart an animation that is unchanged.
 */
using ElementSprite;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Both parts are optional: every use of them is null-checked, so a template without them just
    /// shows no bar or no track.
    /// </summary>
    [TemplatePart(Name = PART_IndicatorName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_TackerName, Type = typeof(FrameworkElement))]
    public class SelectorIndicator : Control, INotifyPropertyChanging
    {
        public const string PART_IndicatorName = "PART_Indicator";
        public const string PART_TackerName = "PART_Tracker";

        /// <summary>
        /// IndicatorAppendSize has no change callback, so a new value only shows the next time the
        /// selection or layout of the target changes.
        /// </summary>
        static SelectorIndicator()
        {
            TrackTargetProperty = DependencyProperty.Register("TrackTarget", typeof(Selector), typeof(SelectorIndicator), new FrameworkPropertyMetadata(null, TrackTargeChanged));
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SelectorIndicator), new FrameworkPropertyMetadata(Orientation.Horizontal, OrientationChanged));
            IndicatorAppendSizeProperty = DependencyProperty.Register("IndicatorAppendSize", typeof(Thickness), typeof(SelectorIndicator), new FrameworkPropertyMetadata(new Thickness(0)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectorIndicator), new FrameworkPropertyMetadata(typeof(SelectorIndicator)));
        }

        public SelectorIndicator()
        {
            // Sizes are only read once loaded, because ActualWidth and ActualHeight are still zero
            // before the first layout pass.
            this.Loaded += this.OnLoaded;
        }

        #region Dependency properties
        public static readonly DependencyProperty TrackTargetProperty;
        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty IndicatorAppendSizeProperty;
        
        public Selector TrackTarget
        {
            get { return GetValue(TrackTargetProperty) as Selector; }
            set { SetValue(TrackTargetProperty, value); }
        }

        private static void TrackTargeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as SelectorIndicator).OnTrackTargetChanged(e.OldValue as Selector, e.NewValue as Selector);
        }

        /// <summary>
        /// Unsubscribing the old selector stops its events from moving this bar after it is
        /// replaced; before Loaded, OnLoaded does the first computation instead.
        /// </summary>
        protected virtual void OnTrackTargetChanged(Selector oldValue, Selector newValue)
        {
            if (oldValue != null)
            {
                oldValue.SelectionChanged -= this.OnTargetSelectionChanged;
                oldValue.LayoutUpdated -= this.OnTrackTargetLayoutUpdated;
            }
            if (newValue != null)
            {
                newValue.SelectionChanged += this.OnTargetSelectionChanged;
                // In WPF, LayoutUpdated fires after any layout pass on the dispatcher, not only
                // the target's, so this handler runs often; the early return in
                // ExecuteIndicatorAnimationAsync keeps that cheap.
                newValue.LayoutUpdated += this.OnTrackTargetLayoutUpdated;
            }
            if (this.IsLoaded)
            {
                this.InvalidTrackerState();
                this.InvalidIndicatorStateAsync();
            }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OrientationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as SelectorIndicator).OnOrientationChanged((Orientation)e.OldValue, (Orientation)e.NewValue);
        }

        /// <summary>
        /// InitIndicator runs even when not loaded, so the bar's unit length and scale axis switch
        /// to the new orientation straight away.
        /// </summary>
        protected virtual void OnOrientationChanged(Orientation oldValue, Orientation newValue)
        {
            this.InitIndicator();
            if (this.IsLoaded)
            {
                this.InvalidTrackerState();
                this.InvalidIndicatorStateAsync();
            }
        }

        public Thickness IndicatorAppendSize
        {
            get { return (Thickness)GetValue(IndicatorAppendSizeProperty); }
            set { SetValue(IndicatorAppendSizeProperty, value); }
        }

        #endregion

        public event PropertyChangingEventHandler PropertyChanging;

        protected void RaisePropertyChanging(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call can't cause a null invocation.
            PropertyChangingEventHandler propertyChanging = this.PropertyChanging;

            if (propertyChanging != null)
            {
                propertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        #region UI Elements
        private FrameworkElement _part_Indicator;
        private FrameworkElement _part_Tacker;
        #endregion

        #region Animation parameter
        /// <summary>
        /// These hold the target of the last animation, not the on-screen position; a size of zero
        /// marks the bar as not yet placed.
        /// </summary>
        private double _previousIndicatorOffset;
        private double _previousIndicatorSize;
        #endregion

        public override void OnApplyTemplate()
        {
            this._part_Indicator = this.GetTemplateChild(PART_IndicatorName) as FrameworkElement;
            // This must follow the assignment above, since InitIndicator does nothing while
            // _part_Indicator is null.
            this.InitIndicator();
            this._part_Tacker = this.GetTemplateChild(PART_TackerName) as FrameworkElement;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.InvalidTrackerState();
            this.InvalidIndicatorStateAsync();
        }

        private void OnTargetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                this.InvalidIndicatorStateAsync();
            }
        }

        private void OnTrackTargetLayoutUpdated(object sender, EventArgs e)
        {
            if (this.IsLoaded)
            {
                this.InvalidIndicatorStateAsync();
            }
        }

        /// <summary>
        /// The method is async void, so callers never wait for it; a new call can start while an
        /// earlier animation is still running.
        /// </summary>
        private async void InvalidIndicatorStateAsync()
        {
            var calculatedRect = this.CaculateCurrentIndicatorRect();
            if (this._part_Indicator != null)
            {
                // The rectangle is square by construction, so Width and Left give the size and
                // offset for either orientation.
                await this.ExecuteIndicatorAnimationAsync(this._part_Indicator, this.Orientation, Math.Max(0, calculatedRect.Width), calculatedRect.Left);
            }

        }

        /// <summary>
        /// Only runs on load, on a target change or on an orientation change, so the track does not
        /// follow later item resizes. Example, horizontal, three items 50 wide with margin 5 on
        /// each side: 50+5, then +5+50+5, then +5+50 gives width 170 at offset 5. The first item's
        /// leading margin becomes the offset, and the last item's trailing margin is left out.
        /// </summary>
        private void InvalidTrackerState()
        {
            Orientation orientation = this.Orientation;
            double trackerSize = 0;
            double startOffset = 0;
            Selector trackTarget = this.TrackTarget;
            if (trackTarget != null && trackTarget.HasItems)
            {
                var generator = trackTarget.ItemContainerGenerator;
                for (int i = 0; i < trackTarget.Items.Count; i++)
                {
                    FrameworkElement container = generator.ContainerFromIndex(i) as FrameworkElement;
                    // A container that is not generated ends the walk, so the track covers only
                    // the unbroken run of generated containers from the start.
                    if (container == null) break;
                    if (orientation == Orientation.Horizontal)
                    {
                        trackerSize += container.ActualWidth;
                        if (i != 0) trackerSize += container.Margin.Left; else startOffset = container.Margin.Left;
                        if (i != trackTarget.Items.Count - 1) trackerSize += container.Margin.Right;
                    }
                    else
                    {
                        trackerSize += container.ActualHeight;
                        if (i != 0) trackerSize += container.Margin.Top; else startOffset = container.Margin.Top;
                        if (i != trackTarget.Items.Count - 1) trackerSize += container.Margin.Bottom;
                    }
                }
            }
            var tracker = this._part_Tacker;
            if (tracker != null)
            {
                var sprite = tracker.Sprite();
                if (orientation == Orientation.Horizontal)
                {
                    tracker.Width = trackerSize;
                    tracker.ClearValue(FrameworkElement.HeightProperty);
                    sprite.Location = new Point(startOffset, Double.NaN);
                }
                else
                {
                    tracker.Height = trackerSize;
                    tracker.ClearValue(FrameworkElement.WidthProperty);
                    sprite.Location = new Point(Double.NaN, startOffset);
                }
            }
        }

        /// <summary>
        /// The bar's length on the main axis is fixed at 1, so the sprite's scale equals its length
        /// in pixels; the origin at 0,0 makes it grow from its leading edge.
        /// </summary>
        private void InitIndicator()
        {
            if (this._part_Indicator != null)
            {
                var orientation = this.Orientation;
                var rect = this.CaculateCurrentIndicatorRect();
                var sprite = this._part_Indicator.Sprite();
                sprite.Origin = new Point();
                if (orientation == Orientation.Horizontal)
                {
                    this._part_Indicator.Width = 1;
                    this._part_Indicator.ClearValue(FrameworkElement.HeightProperty);
                    sprite.ScaleX = rect.Width;
                    sprite.ScaleY = 1;
                    sprite.Location = new Point(rect.Left, 0);
                    // Recording the start state makes the next animation begin from here; a width
                    // of 0 here makes the next change jump into place instead of animating.
                    this._previousIndicatorOffset = rect.Left;
                    this._previousIndicatorSize = rect.Width;
                }
                else
                {
                    this._part_Indicator.Height = 1;
                    this._part_Indicator.ClearValue(FrameworkElement.WidthProperty);
                    sprite.ScaleX = 1;
                    sprite.ScaleY = rect.Height;
                    sprite.Location = new Point(0, rect.Top);
                    this._previousIndicatorOffset = rect.Top;
                    this._previousIndicatorSize = rect.Height;
                }
            }
        }

        /// <summary>
        /// Adds up each earlier container's leading margin, size and trailing margin, then the
        /// selected one's leading margin, giving the start; the selected container's size is the
        /// length. Example: items 50 wide with margin 5, SelectedIndex 1, append Left 2 and Right
        /// 3: start 60+5=65, size 50, then start 63 and size 55.
        /// </summary>
        private Rect CaculateCurrentIndicatorRect()
        {
            Orientation orientation = this.Orientation;
            var thickness = this.IndicatorAppendSize;
            double absStart = 0;
            double curSize = 0;
            Selector trackTarget = this.TrackTarget;
            if (trackTarget != null && trackTarget.HasItems && trackTarget.SelectedIndex >= 0)
            {
                int selectedIndex = trackTarget.SelectedIndex;
                var generator = trackTarget.ItemContainerGenerator;
                for (int i = 0; i <= selectedIndex; i++)
                {
                    FrameworkElement container = generator.ContainerFromIndex(i) as FrameworkElement;
                    // When a container is missing, the partial start stands and the size stays 0,
                    // so only the append thickness gives the bar any length.
                    if (container == null) break;
                    if (orientation == Orientation.Horizontal)
                    {
                        absStart += container.Margin.Left;
                        if (i != selectedIndex)
                        {
                            absStart += container.ActualWidth;
                            absStart += container.Margin.Right;
                        }
                        else { curSize = container.ActualWidth; }
                    }
                    else
                    {
                        absStart += container.Margin.Top;
                        if (i != selectedIndex)
                        {
                            absStart += container.ActualHeight;
                            absStart += container.Margin.Bottom;
                        }
                        else { curSize = container.ActualHeight; }

                    }
                }
            }
            // With no selection, the bar starts at minus the leading append thickness and its
            // length is the two append thicknesses added together.
            if (orientation == Orientation.Horizontal)
            {
                absStart -= thickness.Left;
                curSize += thickness.Left + thickness.Right;
            }
            else
            {
                absStart -= thickness.Top;
                curSize += thickness.Top + thickness.Bottom;
            }
            // The same value goes in both X and Y and in both width and height, so callers may
            // read whichever axis the orientation uses.
            return new Rect(absStart, absStart, Math.Max(0, curSize), Math.Max(0, curSize));
        }

        private Task ExecuteIndicatorAnimationAsync(FrameworkElement element, Orientation orientation, double size, double offset)
        {
            // Returns a finished task when neither value changed, which absorbs the frequent
            // LayoutUpdated calls.
            if (offset == this._previousIndicatorOffset && size == this._previousIndicatorSize) return Task.FromResult<object>(null);
            bool init = this._previousIndicatorSize == 0;
            // Stored before the animation starts, so an overlapping call compares against the
            // newest target rather than where the bar currently is.
            this._previousIndicatorOffset = offset;
            this._previousIndicatorSize = size;
            var sprite = element.Sprite();
            var script = new Script();
            var stage = script.NextStage();
            if (orientation == Orientation.Horizontal)
            {
                // The first placement is set at once; later moves ease the position over 0.4 and
                // the length over 0.3.
                if (init)
                {
                    stage.Translate.Set(offset, 0);
                    stage.Scale.Set(size, 1);
                }
                else
                {
                    stage.Translate.To(offset, 0, 0.4, EasingFunctions.Quad, EasingMode.EaseInOut);
                    stage.Scale.To(size, 1, 0.3);
                }
            }
            else
            {
                if (init)
                {
                    stage.Translate.Set(0, offset);
                    stage.Scale.Set(1, size);
                }
                else
                {
                    stage.Translate.To(0, offset, 0.4, EasingFunctions.Quad, EasingMode.EaseInOut);
                    stage.Scale.To(1, size, 0.3);
                }
            }
            return sprite.ExecuteAsync(script);
        }
    }
}
