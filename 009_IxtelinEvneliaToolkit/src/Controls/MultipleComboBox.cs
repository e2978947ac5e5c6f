/*
 * A combo box for selecting several items, plus the item container and the event arguments it
 * uses. A click on an item reaches Toggle, which adds the item to or removes it from the bound
 * SelectedItems list and updates the item's IsChecked. The control never creates that list itself.
 * _isChanged is cleared when the drop-down opens, set by every toggle and reported through
 * PopupClosedEvent when the drop-down closes. Check marks are set again when a container is
 * prepared, when the drop-down opens and when the SelectedItems list is replaced, because adding
 * to or removing from the same list raises nothing here.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Carries the _isChanged flag from one open-and-close of the drop-down.
    /// </summary>
    public class MultipleComboBoxArgs : EventArgs
    {
        public MultipleComboBoxArgs(bool isChagned)
        {
            IsChagned = isChagned;
        }

        /// <summary>
        /// Whether SelectedItems changed while the drop-down was open.
        /// </summary>
        public bool IsChagned { get; private set; }
    }

    /// <summary>
    /// A combo box whose drop-down checks and unchecks items instead of choosing one: clicking an item adds it to
    /// or removes it from SelectedItems and keeps the drop-down open. Closing it raises PopupClosedEvent.
    /// </summary>
    public class MultipleComboBox : ComboBox
    {
        /// <summary>
        /// Two-way by default. The changed callback runs only when a different list object is
        /// assigned, not when the current list's contents change.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            nameof(SelectedItems), typeof(IList), typeof(MultipleComboBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((MultipleComboBox)d).UpdateCheckedItems()));

        private bool _isChanged;

        public event EventHandler<MultipleComboBoxArgs> PopupClosedEvent;

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Does nothing when no list is bound, or when the container does not belong to this
        /// control, in which case ItemFromContainer returns UnsetValue.
        /// </summary>
        internal void Toggle(MultipleComboBoxItem container)
        {
            var selectedItems = SelectedItems;
            var item = ItemContainerGenerator.ItemFromContainer(container);
            if (selectedItems == null || item == DependencyProperty.UnsetValue)
            {
                return;
            }

            if (selectedItems.Contains(item))
            {
                selectedItems.Remove(item);
            }
            else
            {
                selectedItems.Add(item);
            }
            container.IsChecked = selectedItems.Contains(item);
            // Set on every toggle, so checking an item and then unchecking it still reports a
            // change when the drop-down closes.
            _isChanged = true;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already MultipleComboBoxItem are used as their own containers instead
            // of being wrapped.
            return item is MultipleComboBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultipleComboBoxItem();
        }

        /// <summary>
        /// Sets the check mark when a container is created, which covers containers that
        /// UpdateCheckedItems could not reach before they existed.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((MultipleComboBoxItem)element).IsChecked = SelectedItems != null && SelectedItems.Contains(item);
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            // Cleared first, so the flag reported when the drop-down closes covers only this
            // opening. The sync then picks up any changes made to the list while the drop-down was
            // closed.
            _isChanged = false;
            UpdateCheckedItems();
            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // Raised after the base handling, which has already closed the drop-down.
            PopupClosedEvent?.Invoke(this, new MultipleComboBoxArgs(_isChanged));
        }

        private void UpdateCheckedItems()
        {
            foreach (var item in Items)
            {
                // Items whose containers have not been generated yet give null and are skipped;
                // they are checked later when the container is prepared.
                var container = ItemContainerGenerator.ContainerFromItem(item) as MultipleComboBoxItem;
                if (container != null)
                {
                    container.IsChecked = SelectedItems != null && SelectedItems.Contains(item);
                }
            }
        }
    }

    public class MultipleComboBoxItem : ComboBoxItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            nameof(IsChecked), typeof(bool), typeof(MultipleComboBoxItem), new PropertyMetadata(false));

        static MultipleComboBoxItem()
        {
            // Points the default style key at this type, so the item looks up its own theme style
            // instead of the ComboBoxItem one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultipleComboBoxItem), new FrameworkPropertyMetadata(typeof(MultipleComboBoxItem)));
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Not the ComboBoxItem behaviour (select and close): check or uncheck and stay open.
            var owner = ItemsControl.ItemsControlFromItemContainer(this) as MultipleComboBox;
            // Outside a MultipleComboBox the click is left unhandled. The base handler is not
            // called in either case, so a click never selects the item the way a ComboBoxItem
            // would.
            if (owner != null)
            {
                owner.Toggle(this);
                e.Handled = true;
            }
        }
    }
}
