/*
 * Stops the element it is attached to from handling mouse-wheel input itself, while still passing
 * the wheel to its ancestors. The element's preview event is marked handled, so the element's own
 * scrolling does not run. A fresh MouseWheel event is then raised from the same element, and it
 * bubbles up to the parents.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    public sealed class IgnoreMouseWheelBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }
        protected override void OnDetaching()
        {
            // The handler is removed before base.OnDetaching while AssociatedObject is still set.
            this.AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }
        void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            // A new event args object is needed because the original is already marked handled.
            // The copy keeps the device, timestamp and delta, so parents scroll by the same
            // amount.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            this.AssociatedObject.RaiseEvent(eventArg);
        }
    }
}
