/*
 * Lays out every child at the panel's full size in one row or column and shows one child at a time
 * by shifting the panel's own TranslateTransform to minus the selected index times the panel's
 * width or height. It attaches to the Selector it is the items panel of. Each selection change
 * slides the transform to the new offset with an eased storyboard. _preOffset holds the target
 * offset used by the layout, selection and animation paths. Each arrange stops any running slide
 * and jumps straight to the target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class SlideGalleryPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SlideGalleryPanel), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(SlideGalleryPanel.OrientationProperty); }
            set { SetValue(SlideGalleryPanel.OrientationProperty, value); }
        }
        
        /// <summary>
        /// Only the class sets this: true when a slide storyboard begins, and false when it
        /// completes, when an arrange cuts it short, or when the panel unloads.
        /// </summary>
        protected static readonly DependencyPropertyKey IsSlidingPropertyKey =
            DependencyProperty.RegisterReadOnly("IsSliding",
                typeof(bool), typeof(SlideGalleryPanel), new FrameworkPropertyMetadata(false, IsSlidingChanged));
        public static readonly DependencyProperty IsSlidingProperty = IsSlidingPropertyKey.DependencyProperty;
        public bool IsSliding
        {
            get { return (bool)GetValue(IsSlidingProperty); }
            private set { SetValue(IsSlidingPropertyKey, value); }
        }
        private static void IsSlidingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as SlideGalleryPanel).OnIsSlidingChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Copies the new value onto the owning SlideGallery, but only when the hosting selector is
        /// one; other selectors get no notification.
        /// </summary>
        protected virtual void OnIsSlidingChanged(bool oldValue, bool newValue)
        {
            if (_itemsOwner is SlideGallery)
                (_itemsOwner as SlideGallery).IsSliding = newValue;
        }

        /// <summary>
        /// The Selector whose items this panel hosts, found in OnInitialized. It is null when no
        /// Selector owns the panel, and then selection never moves the offset.
        /// </summary>
        private Selector _itemsOwner;
        private Storyboard _currentStoryboard;
        /// <summary>
        /// Target offset from the last computed position. Each move compares against it, so an
        /// unchanged selection or size starts no new animation.
        /// </summary>
        private double _preOffset;
        public SlideGalleryPanel()
        {
            RenderTransform = new TranslateTransform();
            Unloaded += OnPanelUnloaded;
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            // Each child is given the whole available size, so with an unbounded dimension the
            // panel reports zero size and measures no children.
            if (double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height))
            {
                return new Size(0d, 0d);
            }
            
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
            }
            return availableSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (double.IsInfinity(finalSize.Width) || double.IsInfinity(finalSize.Height))
            {
                return new Size(0d, 0d);
            }

            var children = InternalChildren;
            var orientation = Orientation;
            double offset = 0d;
            foreach (UIElement child in children)
            {
                if (orientation == Orientation.Horizontal)
                {
                    // Children sit end to end: at width 300 they land at x = 0, 300 and 600, and
                    // selecting index 2 gives offset -600.
                    child.Arrange(new Rect(offset, 0, finalSize.Width, finalSize.Height));
                    offset += finalSize.Width;
                }
                else
                {
                    child.Arrange(new Rect(0, offset, finalSize.Width, finalSize.Height));
                    offset += finalSize.Height;
                }
            }
            if (_itemsOwner != null)
            {
                // A size change makes any slide that is still running wrong, so the animation is
                // dropped and the panel jumps straight to the selected child at the new size.
                StopAnimation();
                SetOffsetBySelectedIndex(Math.Max(0, _itemsOwner.SelectedIndex), finalSize, true);
                // SetOffsetBySelectedIndex returns early when the target is unchanged, which would
                // leave the transform where StopAnimation froze it; this call forces it onto the
                // target.
                SetOffset(_preOffset);
                IsSliding = false;
            }
            return finalSize;
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Get selector
            _itemsOwner = ItemsControl.GetItemsOwner(this) as Selector;
            if (_itemsOwner != null)
            {
                // Listening événement
                _itemsOwner.SelectionChanged += OnItemsSelectionChanged;

                // Initial
                if (_itemsOwner.HasItems)
                {
                    // Before the first layout, ActualWidth and ActualHeight are 0, so this offset
                    // is 0; the real position is set once ArrangeOverride runs.
                    SetOffsetBySelectedIndex(_itemsOwner.SelectedIndex, Size.Empty, false);
                }
            }
        }
        private void OnPanelUnloaded(object sender, RoutedEventArgs e)
        {
            if (_currentStoryboard != null)
            {
                _currentStoryboard.Completed -= OnStoryboardCompleted;
                HoldOnAnimation();
                _currentStoryboard.Remove(this);
                _currentStoryboard = null;
                IsSliding = false;
            }
        }

        private void OnItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnItemsSelectionChanged(_itemsOwner.SelectedIndex);
        }
        protected virtual void OnItemsSelectionChanged(int newSelectedIndex)
        {
            var orientation = Orientation;
            var selectedIndex = Math.Max(newSelectedIndex, 0);
            double offset = 0d;
            if (orientation == Orientation.Horizontal)
                offset = -selectedIndex * ActualWidth;
            else
                offset = -selectedIndex * ActualHeight;

            if (offset == _preOffset)
            {
                return;
            }
            _preOffset = offset;
            if (!IsLoaded)
            {
                SetOffset(offset);
                return;
            }
            
            StopAnimation();
            // The new storyboard starts from the value StopAnimation froze, so a selection change
            // in the middle of a slide continues from the current position.
            _currentStoryboard = CreateAnimation(offset);
            _currentStoryboard.Completed += OnStoryboardCompleted;
            // Begin with isControllable true is what lets StopAnimation and the completion handler
            // call Remove on the storyboard later.
            _currentStoryboard.Begin(this, true);
            IsSliding = true;
        }
        private void StopAnimation()
        {
            if (_currentStoryboard != null)
            {
                _currentStoryboard.Completed -= OnStoryboardCompleted;
                // HoldOnAnimation must run before Remove; otherwise removing the storyboard drops
                // the animated value and snaps the transform back to its earlier local value.
                HoldOnAnimation();
                _currentStoryboard.Remove(this);
                _currentStoryboard = null;
            }
        }
        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            _currentStoryboard.Completed -= OnStoryboardCompleted;
            // Writing the final offset as a local value before Remove keeps the panel at the
            // target once the storyboard's HoldEnd value is taken away.
            SetOffset(_preOffset);
            _currentStoryboard.Remove(this);
            _currentStoryboard = null;
            IsSliding = false;
        }
        /// <summary>
        /// Reading X and Y returns the current animated values, and writing them back stores them
        /// as local values, which freezes the transform at its mid-slide position.
        /// </summary>
        private void HoldOnAnimation()
        {
            (this.RenderTransform as TranslateTransform).X = (this.RenderTransform as TranslateTransform).X;
            (this.RenderTransform as TranslateTransform).Y = (this.RenderTransform as TranslateTransform).Y;
        }
        /// <summary>
        /// When isUseBound is true, the size passed in is used in place of ActualWidth and
        /// ActualHeight, which may still hold the previous size during arrange.
        /// </summary>
        private void SetOffsetBySelectedIndex(int selectedIndex, Size bound, bool isUseBound)
        {
            var size = isUseBound ? bound : new Size(ActualWidth, ActualHeight);
            var orientation = Orientation;
            double offset = 0d;
            selectedIndex = Math.Max(0, selectedIndex);
            if (orientation == Orientation.Horizontal)
                offset = -selectedIndex * size.Width;
            else
                offset = -selectedIndex * size.Height;

            if (_preOffset == offset)
                return;
            _preOffset = offset;
            SetOffset(offset);
        }
        private void SetOffset(double offset)
        {
            if (Orientation == Orientation.Horizontal)
            {
                (this.RenderTransform as TranslateTransform).X = offset;
                (this.RenderTransform as TranslateTransform).Y = 0d;
            }
            else
            {
                (this.RenderTransform as TranslateTransform).Y = offset;
                (this.RenderTransform as TranslateTransform).X = 0d;
            }
        }
        private Storyboard CreateAnimation(double offset)
        {
            var animation = new DoubleAnimation(offset, new Duration(TimeSpan.FromSeconds(0.5d)));
            if (Orientation == Orientation.Horizontal)
                Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            else
                Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
            animation.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseInOut };
            return new Storyboard()
            {
                FillBehavior = FillBehavior.HoldEnd,
                Children = { animation },
            };
        }
    }
}
