/*
 * A content control that raises Click when the left mouse button is pressed on it and then
 * released. Mouse capture links the press to its release, and ClickingSelector listens to the
 * resulting Click.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Represents a control that can be selected, used within a <see cref="ClickingSelector"/>.
    /// </summary>
    [StyleTypedPropertyAttribute(Property = "ItemContainerStyle", StyleTargetType = typeof(ClickingSelectorItem))]
    public class ClickingSelectorItem : ContentControl
    {
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Occurs when this item is clicked.
        /// </summary>
        public event EventHandler Click;

        private void RaiseClick()
        {
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Capture routes the matching button release to this element even if the pointer has
            // moved off it.
            CaptureMouse();
        }
        
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Only a press that began on this item holds capture, so a release with no earlier
            // press raises nothing. Because capture was held, a release outside the item still
            // counts as a click.
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                RaiseClick();
            }
        }
    }
}
