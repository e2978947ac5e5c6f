/*
 * Raises Click when a single left-button press that captured the mouse is released inside the
 * control's bounds. Pressing captures the mouse and sets IsPressing, and the release clears both
 * before the bounds test. Any IsPressing change runs OnIsPressingChanged, which raises
 * IsPressingChanged.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class SearchBoxItem : ContentControl
    {
        static SearchBoxItem()
        {
            // Makes theme styles keyed to SearchBoxItem apply by default.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBoxItem), new FrameworkPropertyMetadata(typeof(SearchBoxItem)));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A release without a captured press raises nothing.
            if (this._isMouseCaptured)
            {
                this.ReleaseMouseCapture();
                // Cleared before the bounds test, so a release outside the control still ends the
                // press.
                this.IsPressing = this._isMouseCaptured = false;

                var clickPoint = e.GetPosition(this);
                // With ActualWidth 200 and ActualHeight 30, a release at (50, -5) is outside, so
                // no Click fires.
                var clickRect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
                if (clickRect.Contains(clickPoint))
                {
                    this.RaiseClick();
                }
            }

            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Second and later clicks of a multi-click don't capture, so they don't produce Click.
            if (e.ClickCount == 1)
            {
                // If CaptureMouse fails, IsPressing stays false and no Click can follow.
                this.IsPressing = this._isMouseCaptured = this.CaptureMouse();
            }

            base.OnMouseLeftButtonDown(e);
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected",
            typeof(bool),
            typeof(SearchBoxItem),
            new FrameworkPropertyMetadata(false));

        public bool IsPressing
        {
            get { return (bool)this.GetValue(IsPressingProperty); }
            set { this.SetValue(IsPressingProperty, value); }
        }
        public static readonly DependencyProperty IsPressingProperty = DependencyProperty.Register(
            "IsPressing",
            typeof(bool),
            typeof(SearchBoxItem),
            new FrameworkPropertyMetadata(false, InnerOnIsPressingChanged));

        private static void InnerOnIsPressingChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            var sbItem = (SearchBoxItem)dObj;
            sbItem.OnIsPressingChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Overrides must call base to keep IsPressingChanged raised.
        /// </summary>
        protected virtual void OnIsPressingChanged(bool oldValue, bool newValue)
        {
            this.RaiseIsPressingChanged();
        }

        public event EventHandler Click;
        private void RaiseClick()
        {
            if (this.Click != null)
                this.Click(this, EventArgs.Empty);
        }

        public event EventHandler IsPressingChanged;
        private void RaiseIsPressingChanged()
        {
            if (this.IsPressingChanged != null)
                this.IsPressingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True from a captured press until the next left-button release.
        /// </summary>
        private bool _isMouseCaptured;
    }
}
