/*
 * A container that ClickList creates for each item; it reports a left-button press followed by its
 * release to the owning list, using mouse capture to link the two. IsEnableClick can turn clicking
 * off for an item. IsEnableMouseOverFocus moves keyboard focus to the item when the pointer enters
 * it. The item switches between its Focused and Unfocused visual states as keyboard focus enters
 * or leaves it or any of its children.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Represents a control that can be selected, used within a <see cref="ClickList"/> control.
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(ClickListItem))]
    public class ClickListItem : ContentControl
    {
        /// <summary>
        /// Identifies the IsEnableClick dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnableClickProperty = DependencyProperty.Register("IsEnableClick", typeof(bool), typeof(ClickListItem), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the IsEnableMouseOverFocus dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnableMouseOverFocusProperty = DependencyProperty.Register("IsEnableMouseOverFocus", typeof(bool), typeof(ClickListItem), new PropertyMetadata(false, IsEnableMouseOverFocusChanged));

        /// <summary>
        /// The list passed in at construction; every click is reported to this list.
        /// </summary>
        private ClickList _parent;

        /// <summary>
        /// Gets or sets a value indicating whether this item is enable click.
        /// </summary>
        /// <value><c>true</c> if this item is enable click; otherwise, <c>false</c>.</value>
        public bool IsEnableClick
        {
            get { return (bool)GetValue(IsEnableClickProperty); }
            set { SetValue(IsEnableClickProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [the mouse movement over focus Enable].
        /// </summary>
        /// <value><c>true</c> if [the mouse movement Enable]; otherwise, <c>false</c>.</value>
        public bool IsEnableMouseOverFocus
        {
            get { return (bool)GetValue(IsEnableMouseOverFocusProperty); }
            set { SetValue(IsEnableMouseOverFocusProperty, value); }
        }

        private static void IsEnableMouseOverFocusChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Forwards each change to the virtual hook with the new value first and the old value
            // second.
            ClickListItem item = (ClickListItem)obj;
            item.OnIsEnableMouseOverFocusChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// Called when IsEnableMouseOverFocus changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="oldValue">The old value.</param>
        protected virtual void OnIsEnableMouseOverFocusChanged(bool newValue, bool oldValue)
        {
        }

        static ClickListItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClickListItem), new FrameworkPropertyMetadata(typeof(ClickListItem)));
        }

        /// <summary>
        /// ClickList creates each container and passes itself in; the parent is used on every
        /// completed click.
        /// </summary>
        public ClickListItem(ClickList parent)
        {
            _parent = parent;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // While clicking is disabled, no capture is taken, so the release that follows cannot
            // count as a click.
            if (!IsEnableClick)
            {
                return;
            }

            CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Checked again at release, so turning clicking off between the press and the release
            // also suppresses the click.
            if (!IsEnableClick)
            {
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }

                return;
            }

            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                // The list maps this container to its data item and runs ItemCommand with it.
                _parent.NotifyItemClick(this);
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (IsEnableMouseOverFocus)
            {
                // Moving focus here sets IsKeyboardFocusWithin to true, which in turn switches the
                // item into its Focused visual state.
                Keyboard.Focus(this);
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // Uses focus-within rather than direct focus, so a focused child element also shows
            // the item as Focused.
            if ((bool)e.NewValue)
            {
                VisualStateManager.GoToState(this, "Focused", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unfocused", true);
            }
        }
    }
}
