/*
 * A Selector whose generated containers are always ClickingSelectorItem controls, and which turns
 * each container's Click into one ItemClick event. The event carries both the clicked container
 * and the data item behind it. A handler is attached to a container when it is prepared for an
 * item and detached when it is cleared, so every live container reports clicks exactly once.
 * Selection itself is left entirely to the Selector base class.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Represents a selector control that generates <see cref="ClickingSelectorItem"/> controls for items.
    /// </summary>
    [StyleTypedPropertyAttribute(Property = "ItemContainerStyle", StyleTargetType = typeof(ClickingSelectorItem))]
    public class ClickingSelector : Selector
    {
        /// <summary>
        /// Occurs when items is clicked.
        /// </summary>
        public event EventHandler<ClickingSelectorItemClickEventArgs> ItemClick;

        /// <summary>
        /// The handler is copied to a local before the null check, so removing the last handler
        /// between the check and the call cannot lead to a null invocation. The event arguments are
        /// built only when someone is listening.
        /// </summary>
        private void RaiseItemClick(ClickingSelectorItem clickedItemContainer)
        {
            EventHandler<ClickingSelectorItemClickEventArgs> handler = ItemClick;
            if (handler != null)
            {
                ClickingSelectorItemClickEventArgs e = new ClickingSelectorItemClickEventArgs();
                e.ClickedItemContainer = clickedItemContainer;
                // Maps the container back to the data item it was generated for, so listeners
                // receive the model rather than the visual.
                e.ClickedItem = ItemContainerGenerator.ItemFromContainer(clickedItemContainer);

                handler(this, e);
            }
        }

        static ClickingSelector()
        {
            // Makes the control look up a default style keyed to ClickingSelector rather than to
            // Selector.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClickingSelector), new FrameworkPropertyMetadata(typeof(ClickingSelector)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each data item gets a fresh ClickingSelectorItem, which is the only container type
            // that raises Click here.
            return new ClickingSelectorItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // The type check skips elements that act as their own container (an ItemsControl
            // treats any UIElement item that way); such elements get no Click wiring.
            ClickingSelectorItem container = element as ClickingSelectorItem;
            if (container != null)
            {
                container.Click += OnClickingSelectorItemClick;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            ClickingSelectorItem container = element as ClickingSelectorItem;
            if (container != null)
            {
                // Mirrors the subscription made in PrepareContainerForItemOverride; without it, a
                // container prepared again for another item would hold two handlers and raise
                // ItemClick twice for each click.
                container.Click -= OnClickingSelectorItemClick;
            }
        }

        private void OnClickingSelectorItemClick(object sender, EventArgs e)
        {
            ClickingSelectorItem clickingSelectorItem = sender as ClickingSelectorItem;
            if (clickingSelectorItem != null)
            {
                RaiseItemClick(clickingSelectorItem);
            }
        }
    }

    /// <summary>
    /// Represents a event data for a <see cref="ClickingSelector"/>, <see cref="ClickingSelectorItem"/> click event.
    /// </summary>
    public class ClickingSelectorItemClickEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the clicked item container.
        /// </summary>
        /// <value>The clicked item container.</value>
        public ClickingSelectorItem ClickedItemContainer { get; set; }

        /// <summary>
        /// Gets or sets the clicked item model.
        /// </summary>
        /// <value>The clicked item model.</value>
        public object ClickedItem { get; set; }
    }
}
