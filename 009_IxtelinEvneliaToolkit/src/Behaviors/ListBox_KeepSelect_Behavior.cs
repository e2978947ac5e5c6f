/*
 * Remembers which list item last had keyboard focus and restores it after the list's item
 * containers are regenerated. While focus is inside the ListBox, a focus handler stores the
 * focused item's index and generator status changes are watched. When containers finish
 * generating, a background dispatcher call clamps the stored index into range, selects that item
 * and navigates to it. ItemContainerGenerator must be assigned before these handlers run, because
 * it is used without a null check.
 */
using Ixtelin.Evnelia.Services.WindowsSystem;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    public class ListBox_KeepSelect_Behavior : Behavior<ListBox>
    {
        public ItemContainerGenerator ItemContainerGenerator
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at 0; IndexFromContainer gives -1 when the focused item is not one of this
        /// generator's containers.
        /// </summary>
        private int _navigatedIndex = 0;

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        private void AssociatedObject_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void On_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var focusHandler = new KeyboardFocusChangedEventHandler((ks, ke) =>
            {
                var item = ke.NewFocus as ListBoxItem;

                if (item == null) return;

                _navigatedIndex = ItemContainerGenerator.IndexFromContainer(item);
            });

            if (AssociatedObject.IsKeyboardFocusWithin == true)
            {
                AssociatedObject.RemoveHandler(ListBox.GotKeyboardFocusEvent, focusHandler);
                // Passing true also receives focus events that an item already marked handled.
                AssociatedObject.AddHandler(ListBox.GotKeyboardFocusEvent, focusHandler, true);

                // Removing before adding keeps exactly one StatusChanged subscription, however
                // many times focus re-enters the list.
                ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }
            else
            {
                // Walks up the visual tree until it reaches a Window or runs out of parents.
                DependencyObject parent = AssociatedObject;
                do
                {
                    parent = VisualTreeHelper.GetParent(parent);
                } while (parent != null && !(parent is Window));

                // When focus left because the whole window was deactivated, the subscriptions stay
                // in place.
                if (parent != null && !(parent as Window).IsActive)
                    return;

                AssociatedObject.RemoveHandler(ListBox.GotKeyboardFocusEvent, focusHandler); ;
                ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            var generator = sender as ItemContainerGenerator;

            // Reacts only once generation has finished, and does nothing for an empty list because
            // there is no item to select.
            if (generator.Status != GeneratorStatus.ContainersGenerated)
                return;

            if (generator.Items.Count == 0)
                return;

            // Background priority runs this after the dispatcher's higher-priority work, such as
            // layout, so the container at the index exists by then.
            AssociatedObject.Dispatcher.BeginInvoke(new Action(() =>
                {

                    int index = 0;
                    var count = AssociatedObject.Items.Count;
                    // Clamping examples: a stored index of -1 gives 0, and a stored index of 7
                    // with 5 items gives 4.
                    if (_navigatedIndex == -1)
                    {
                        index = 0;
                    }
                    else
                    {
                        if (_navigatedIndex >= count)
                        {
                            index = count - 1;

                        }
                        else
                        {
                            index = _navigatedIndex;
                        }
                    }

                    AssociatedObject.SelectedIndex = index;
                    (generator.ContainerFromIndex(index) as ListBoxItem).Navigate();

                }), DispatcherPriority.Background);
        }
    }
}
