/*
 * WPF helper extensions for gamepad-driven UIs: invoking buttons, toggling checks on the A button,
 * moving focus through NavigationProxy, and scrolling list items into a margin. They also compute
 * an item's row and column in a wrap-panel ListBox and search the visual and logical trees. Work
 * that needs a realized element is deferred through self-removing Loaded or
 * ItemContainerGenerator.StatusChanged handlers. Position lookup chains GetItemHost,
 * GetRowOrColumnsOfWrapPanel and GetOrientation, and edge alignment and ancestor search both climb
 * through GetParentInVisualTree.
 */
using Ixtelin.WPF.Library.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
    public static class VisualUtilities
    {
        #region Command
        /// <summary>
        /// Execute And RaiseEvent : Single Select or Multiple Select
        /// </summary>
        /// <param name="focusedControl"></param>
        public static void Execute_ButtonCommand(this ButtonBase focusedControl)
        {
            // RaiseEvent only routes Click to its handlers and does not run the bound command, so
            // the command is executed separately afterwards with the button's CommandParameter.
            focusedControl.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            if (focusedControl.Command != null)
            {
                focusedControl.Command.Execute(focusedControl.CommandParameter);
            }
        }

        #endregion

        #region GamePad

        /// <summary>
        /// Set the element focus when it is visible
        /// </summary>
        public static void FocusWhenVisible(this UIElement element)
        {
            // Runs on every visibility change, not just the first one; focus moves only when the
            // element has become visible and has a valid measure.
            DependencyPropertyChangedEventHandler func = (s, e) =>
            {
                UIElement selectedTabe = s as UIElement;
                if (selectedTabe.IsVisible && selectedTabe.IsValidUIElement())
                {
                    NavigationProxy.Navigate(selectedTabe, true);
                }
            };

            // The handler is never removed, so calling this twice on one element navigates twice
            // per change.
            element.IsVisibleChanged += func;
        }

        /// <summary>
        /// Change toggle IsChecked when press a 
        /// </summary>
        public static void PressA_ChangeIsChecked(this ToggleButton toggle)
        {
            // A handles the press: true becomes false, false becomes true, null stays null. The
            // element acted on is the event's original source, not necessarily the toggle the
            // handler was attached to.
            GamepadButtonEventHandler aPressAction = (s, e) =>
            {
                ToggleButton toggleBtn = e.OriginalSource as ToggleButton;
                if (e.Button == GamepadButton.A)
                {
                    toggleBtn.IsChecked = toggleBtn.IsChecked == null ? null : !toggleBtn.IsChecked;
                    // Marking it handled stops the press from bubbling to ancestors that would
                    // react to A as well.
                    e.Handled = true;
                }
            };

            // Added without handledEventsToo, so a press already handled by a descendant does not
            // reach this handler.
            toggle.AddHandler(Gamepad.ButtonPressedEvent, aPressAction);
        }

        /// <summary>
        /// Change radiobutton IsChecked when press a 
        /// </summary>
        public static void PressA_ChangeIsChecked(this Panel panel)
        {
            // One handler on the panel serves every RadioButton inside it through bubbling; unlike
            // a mouse click, A on a checked radio button unchecks it.
            GamepadButtonEventHandler aPressAction = (s, e) =>
            {
                if (e.Button == GamepadButton.A)
                {
                    RadioButton radioButton = e.OriginalSource as RadioButton;
                    radioButton.IsChecked = radioButton.IsChecked == null ? null : !radioButton.IsChecked;
                    e.Handled = true;
                }
            };

            panel.AddHandler(Gamepad.ButtonPressedEvent, aPressAction);
        }
        /// <summary>
        /// Align Item In ListBox To Edge
        /// </summary>
        public static void AlignWithEdge(this ListBoxItem element, double offset = -24)
        {
            // Scrolls the enclosing ScrollViewer horizontally so the item sits at least -offset
            // pixels inside both edges. With the default -24 and the item at Left 10, leftDistance
            // is -14 and the offset drops by 14; with viewport 800 and Right 790, rightDistance is
            // 814 and the offset grows by 14. A null element or no ScrollViewer ancestor does
            // nothing.
            if (element == null)
            {
                return;
            }

            var scrollViewer = element.FindAncestor<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            // A container that is not loaded yet has no usable layout, so the call retries once
            // from Loaded; the handler removes itself first so it runs only once.
            if (element.IsLoaded == false) //For visualization item Alignment
            {
                RoutedEventHandler loadedHandler = null;
                loadedHandler = (ls, le) =>
                {
                    (ls as ListBoxItem).Loaded -= loadedHandler;
                    AlignWithEdge(ls as ListBoxItem, offset);
                };
                element.Loaded += loadedHandler;
                return;
            }

            var itemRectBase = new Rect(new Point(), element.RenderSize);
            // Item bounds expressed in the ScrollViewer's coordinates, so 0 is its left edge and
            // ViewportWidth its right edge.
            Rect itemRect = element.TransformToAncestor(scrollViewer).TransformBounds(itemRectBase);

            double leftDistance = itemRect.Left + offset;
            if (leftDistance < 0)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + leftDistance);
            }
            // Both checks can fire; for an item wider than the viewport the right-edge scroll runs
            // last and wins.
            double rightDistance = itemRect.Right - offset;
            if (rightDistance > scrollViewer.ViewportWidth)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - scrollViewer.ViewportWidth + rightDistance);
            }
        }

        /// <summary>
        /// Get Container Position In ListBox
        /// </summary>
        public static void GetPositionOfContainer(this ListBoxItem container, ListBox parentListBox, ref int row, ref int column)
        {
            // Turns the container's index into a grid position using how many items fit per line.
            // Horizontal with 4 per row, index 9 gives column 1, row 2; vertical with 3 per
            // column, index 7 gives row 1, column 2. On any early return, row and column keep the
            // caller's values.
            if (container == null)
            {
                return;
            }

            Panel itemsHost = parentListBox.GetItemHost();
            // A missing or non-wrap host, an empty host, or items larger than the host give 0 or
            // -1 here and end the method.
            int rowOrColums = itemsHost.GetRowOrColumnsOfWrapPanel();
            if (rowOrColums <= 0)
            {
                return;
            }

            // The index is -1 for a container this ListBox did not generate, which yields -1 and 0
            // from the modulo and division below.
            int index = parentListBox.ItemContainerGenerator.IndexFromContainer(container);
            if (itemsHost.GetOrientation() == Orientation.Vertical)
            {
                int count = rowOrColums;
                row = index % count;
                column = index / count;
            }
            else
            {
                int count = rowOrColums;
                column = index % count;
                row = index / count;
            }
        }


         /// <summary>
        /// GetItemHost : This method assumes that the provider is mainly containing VirtualizingWrapPanel or WrapPanel.
        /// FindInVisualTree ItemsPresenter: If you are not familiar with WPF's visual tree structure, this may be difficult to understand.
        /// </summary>
        public static Panel GetItemHost(this ListBox that)
        {
            // Takes the first ItemsPresenter found depth-first in the template, then the first
            // Panel beneath it, which is the items host.
            var itemsPresenter = that.FindInVisualTree<ItemsPresenter>();
            return itemsPresenter.FindInVisualTree<Panel>();
        }

        private static Orientation GetOrientation(this Panel p)
        {
            // Any panel that is not a WrapPanel is treated as a VirtualizingWrapPanel;
            // GetRowOrColumnsOfWrapPanel filters out other types before calling this.
            if (p is WrapPanel)
            {
                return (p as WrapPanel).Orientation;
            }
            else
            {
                return (p as VirtualizingWrapPanel).Orientation;
            }
        }

        /// <summary>
        /// Get the number of columns (if the scrolling direction is vertical) or rows (if the direction is horizontal) of display in WrapPanel.
        /// The basis for this algorithm is:
        /// (1) WrapPanel (2) In a WrapPanel, all items are the same size.
        /// </summary>
        public static int GetRowOrColumnsOfWrapPanel(this Panel itemsHost)
        {
            // Returns -1 for panels of other types and for a panel with no children.
            if ((itemsHost is VirtualizingWrapPanel || itemsHost is WrapPanel) == false)
            {
                return -1;
            }

            if (itemsHost.Children.Count <= 0)
            {
                return -1;
            }

            // Only the first child is measured, so the result is right only when all items share
            // its size plus margin.
            FrameworkElement firstChild = itemsHost.Children[0] as FrameworkElement;

            //Simple principle: Suppose box (200, 200, 8, 8), size is (200 + 8 + 8, 200 + 8 + 8)
            if (itemsHost.GetOrientation() == Orientation.Vertical)
            {
                // Vertical wrapping stacks items down first, so the count is how many fit in the
                // host's height: 650 / (200 + 8 + 8) = 3.009, truncated to 3.
                double firstItemHeight = firstChild.ActualHeight + firstChild.Margin.Top + firstChild.Margin.Bottom;
                int columnsCount = (int)(itemsHost.ActualHeight / firstItemHeight);
                return columnsCount;
            }
            else
            {
                double firstItemWidth = firstChild.ActualWidth + firstChild.Margin.Left + firstChild.Margin.Right;
                // Horizontal wrapping fills across first: width 1000 / 216 = 4.6, truncated to 4;
                // items wider than the host give 0.
                int rowCount = (int)(itemsHost.ActualWidth / firstItemWidth);
                return rowCount;
            }
        }


        /// <summary>
        /// Navigate ListBoxItem
        /// </summary>
        public static void NavigateListBoxItem(this ListBox that)
        {
            // Waits for the ListBox's containers to be generated, then focuses the selected item's
            // container, or index 0 when nothing is selected. The handler only reacts to status
            // changes, so if generation has already finished when this is called, nothing runs
            // until the status changes again.
            EventHandler statusChangedHandler = null;
            statusChangedHandler = (es, ee) =>
            {
                var generator = es as ItemContainerGenerator;
                if (generator.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }
                // Removed before the item check, so this runs at most once even when the list
                // turns out empty.
                generator.StatusChanged -= statusChangedHandler;
                
                if (generator.Items.Count == 0)
                {
                    return;
                }

                var aciton = new Action(() =>
                {
                    int setPoint = 0;
                    if (that.SelectedIndex != -1)
                    {
                        // Brings the selected item into view; ContainerFromIndex gives null for an
                        // item whose container is not realized.
                        that.ScrollIntoView(that.SelectedItem);
                        setPoint = that.SelectedIndex;
                    }
                    NavigationProxy.Navigate(generator.ContainerFromIndex(setPoint) as ListBoxItem, true);
                });

                // Background priority lets pending layout and render work finish before focus
                // moves.
                that.Dispatcher.BeginInvoke(aciton, global::System.Windows.Threading.DispatcherPriority.Background);
            };

            that.ItemContainerGenerator.StatusChanged += statusChangedHandler;
        }

        #endregion

        #region Visual Tree Element

        /// <summary>
        /// Whether UIElement Drawing
        ///  If the UIElement object is not new, the IsValidUIElement method will return false,
        ///  which means that the following judgements will not be performed.
        ///  Code : if (listBoxItem != null && listBoxItem.IsVisible && listBoxItem.IsValidUIElement() 
        /// && listBoxItem.IsFocused == false)
        /// </summary>
        public static bool IsValidUIElement(this UIElement element)
        {
            // True once the element has been measured and its layout not invalidated since; a new,
            // never-measured element gives false.
            return element.IsMeasureValid;
        }

        /// <summary>
        /// Parent step used by FindAncestor: a ContentElement, which has no visual parent, yields
        /// its content parent, else its logical parent when it is a FrameworkContentElement; any
        /// other object yields its visual parent. Null at the root or for null input.
        /// </summary>
        public static DependencyObject GetParentInVisualTree(this DependencyObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            if (obj is ContentElement)
            {
                DependencyObject logicalParent = ContentOperations.GetParent(obj as ContentElement);
                if (logicalParent != null)
                {
                    return logicalParent;
                }
                else
                {
                    FrameworkContentElement fce = obj as FrameworkContentElement;
                    if (fce != null)
                    {
                        return fce.Parent;
                    }
                    return null;
                }
            }
            else
            {
                return VisualTreeHelper.GetParent(obj);
            }
        }

        /// <summary>
        /// Walks logical parents only, starting above child, so child itself is never returned;
        /// null when no ancestor has type T.
        /// </summary>
        public static T FindAncestorInLogicTree<T>(this DependencyObject child) where T : DependencyObject
        {
            if (child == null)
            {
                return null;
            }

            //get parent item
            DependencyObject parentObject = null;
            do
            {
                parentObject = LogicalTreeHelper.GetParent(child);

                //we's found a matching parent?
                if (parentObject is T)
                {
                    return (T)parentObject;
                }

                child = parentObject;
            }
            while (parentObject != null);

            return null;
        }

        /// <summary>
        /// Find Ancestor
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject child, Predicate<T> predicate = null) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = child.GetParentInVisualTree();

            // Climbs one parent per recursive call, testing type and predicate, starting from the
            // parent so the element itself is never returned; null once the root is passed.
            if (parentObject == null)
            {
                return null;
            }

            // check if the parent matches the type and predicate
            if (IsFind(predicate, parentObject))
            {
                return parentObject as T;
            }

            return FindAncestor(parentObject, predicate);
        }

        /// <summary>
        /// Find Control from Wondow
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="controlName"></param>
        /// <returns></returns>
        public static T FindFromWindow<T>(string controlName) where T : FrameworkElement
        {
             // Searches only the window that reports IsActive, the last such one in
             // Application.Current.Windows order, for a T whose Name equals controlName; null when
             // no window is active.
             Window window = null;
                 foreach (Window item in Application.Current.Windows)
                 {
                     //此方法有bug  在主窗口打开了一个SubWindow  查找主窗口的内容没用
                     if (item.IsActive) window = item;
                 }
                 if (window == null)
                 {
                     return null;
                 }
                 return window.FindInVisualTree<T>((t) => t.Name == controlName);
        }

        /// <summary>
        /// Find In VisualTree
        /// </summary>
        public static T FindInVisualTree<T>(this DependencyObject that, Predicate<T> predicate = null, int depth = 0) where T : DependencyObject
        {
            // Depth-first search in child-index order that tests each child before its descendants
            // and returns the first match; the starting element itself is never tested.
            int childrenCount = VisualTreeHelper.GetChildrenCount(that);
            for (int i = 0; i < childrenCount; i++)
            {
                var visual = VisualTreeHelper.GetChild(that, i);
                if (visual != null)
                {
                    // check if the child matches the type and predicate
                    if (IsFind(predicate, visual))
                    {
                        return visual as T;
                    }

                    T foundElement = visual.FindInVisualTree(predicate, depth + 1);
                    if (foundElement != null)
                    {
                        return foundElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null predicate matches on type alone; otherwise the predicate runs only on objects
        /// already of type T.
        /// </summary>
        private static bool IsFind<T>(Predicate<T> predicate, DependencyObject visual) where T : DependencyObject
        {
            if (predicate == null)
            {
                return visual is T;
            }
            else
            {
                return visual is T && predicate(visual as T);
            }
        }

        /// <summary>
        /// Find In LogicalTree
        /// </summary>
        public static T FindInLogicalTree<T>(this DependencyObject that, Predicate<T> predicate, int depth = 0) where T : DependencyObject
        {
            // Logical children can be plain objects such as strings; those are tested against T
            // but are not searched further.
            global::System.Collections.IEnumerable list = LogicalTreeHelper.GetChildren(that);
            foreach (object obj in list)
            {
                if (obj != null)
                {
                    if (obj is T && predicate(obj as T))
                    {
                        return obj as T;
                    }

                    DependencyObject childObject = obj as DependencyObject;
                    if (childObject == null)
                    {
                        continue;
                    }

                    T foundElement = childObject.FindInLogicalTree(predicate, depth + 1);
                    if (foundElement != null)
                    {
                        return foundElement;
                    }
                }
            }
            return null;
        }

        public static T GetTemplatePart<T>(this Control theControl, string partName) where T : UIElement
        {
            // Looks the part up by name in the control's template and gives null when the part is
            // absent or not a T.
            return theControl.Template.FindName(partName, theControl) as T;
        }
        #endregion

        #region Frameword Element Utilities
        /// <summary>
        /// Execute forward action In loaded
        /// </summary>
        public static void RaiseInLoaded(this FrameworkElement frameworkElement, Action loadedAction)
        {
            // Runs the action at once if loaded, otherwise once on the first Loaded event, its
            // handler removing itself before invoking.
            if (frameworkElement.IsLoaded == true)
            {
                loadedAction.Invoke();
            }
            else
            {
                RoutedEventHandler loadedHandle = null;
                loadedHandle = (ls, le) =>
                {
                    frameworkElement.Loaded -= loadedHandle;
                    loadedAction.Invoke();
                };
                frameworkElement.Loaded += loadedHandle;
            }
        }
        #endregion

        #region Interactivity Element Utilities
        /// <summary>
        /// Adds a new T only when no attached behavior is already a T, so repeated calls attach at
        /// most one.
        /// </summary>
        public static void AddBehavior<T>(this FrameworkElement frameworkElement) where T : Behavior, new()
        {
            var bcs = Interaction.GetBehaviors(frameworkElement);
            if (bcs.OfType<T>().Any() == false)
            {
                bcs.Add(new T());
            }
        }
        #endregion
    }
}
