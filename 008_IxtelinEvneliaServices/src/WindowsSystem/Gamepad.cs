/*
 * Routes presses from the primary gamepad into WPF focus navigation and control actions.
 * Initialize subscribes to the primary device's ButtonPressed event. Each press, while the
 * device's window is active, is raised as the bubbling ButtonPressed routed event on
 * NavigationProxy.NavigatedElement. Default handling runs only if no handler marked the event
 * handled: direction buttons move focus, using the UpName, DownName, LeftName or RightName
 * attached properties first and WPF focus prediction otherwise, and A and B activate or close
 * controls. PrimaryDevice must be set before Initialize is called, because a null device leaves
 * nothing subscribed.
 */
using Ixtelin.Evnelia.ImportLibrary.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
    public static class Gamepad
    {
        /// <summary>
        /// Bubbles, so any ancestor of the navigated element can intercept a press; setting Handled
        /// on it suppresses the default handling in Initialize.
        /// </summary>
        public static readonly RoutedEvent ButtonPressedEvent = EventManager.RegisterRoutedEvent("ButtonPressed", RoutingStrategy.Bubble, typeof(GamepadButtonEventHandler), typeof(Gamepad));        
        /// <summary>
        /// The direction name properties hold comma-separated element names that
        /// GetAppointedTargetFocusElement tries in order. The empty default means no named target,
        /// so focus prediction decides.
        /// </summary>
        public static readonly DependencyProperty UpNameProperty = DependencyProperty.RegisterAttached("UpName", typeof(string), typeof(Gamepad), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty DownNameProperty = DependencyProperty.RegisterAttached("DownName", typeof(string), typeof(Gamepad), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty LeftNameProperty = DependencyProperty.RegisterAttached("LeftName", typeof(string), typeof(Gamepad), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty RightNameProperty = DependencyProperty.RegisterAttached("RightName", typeof(string), typeof(Gamepad), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty B_NameProperty = DependencyProperty.RegisterAttached("B_Name", typeof(string), typeof(Gamepad), new PropertyMetadata(string.Empty));
        #region .Properties..
        #region .AttachedEvents..
        /// <summary>
        /// Addes a handler for the ButtonPressed attached event
        /// </summary>
        /// <param name="element">UIElemnt or ContentElement that listens to the event</param>
        /// <param name="handler">Event handler to be added</param>
        public static void AddButtonPressedHandler(DependencyObject element, GamepadButtonEventHandler handler)
        {
            // Anything that is not a UIElement is treated as a ContentElement; for an object that
            // is neither, the cast yields null and AddHandler throws NullReferenceException.
            var uiElement = element as UIElement;
            if (uiElement != null) uiElement.AddHandler(ButtonPressedEvent, handler);
            else (element as ContentElement).AddHandler(ButtonPressedEvent, handler);
        }

        /// <summary>
        /// Removes a handler for the ButtonPressed attached event
        /// </summary>
        /// <param name="element">UIElemnt or ContentElement that listens to the event</param>
        /// <param name="handler">Event handler to be removed</param>
        public static void RemoveButtonPressedHandler(DependencyObject element, GamepadButtonEventHandler handler)
        {
            // Mirrors AddButtonPressedHandler, with the same UIElement-or-ContentElement rule.
            var uiElement = element as UIElement;
            if (uiElement != null) uiElement.RemoveHandler(ButtonPressedEvent, handler);
            else (element as ContentElement).RemoveHandler(ButtonPressedEvent, handler);
        }
        #endregion 

        /// <summary>
        /// GetAppointedTargetFocusElement finds these getters by reflection using the pattern
        /// "Get{direction}Name", so renaming Get{Up,Down,Left,Right}Name breaks named navigation
        /// without a compile error.
        /// </summary>
        public static string GetUpName(DependencyObject element)
        {
            return element.GetValue(UpNameProperty) as string;
        }

        public static void SetUpName(DependencyObject element, string name)
        {
            element.SetValue(UpNameProperty, name);
        }

        public static string GetDownName(DependencyObject element)
        {
            return element.GetValue(DownNameProperty) as string;
        }

        public static void SetDownName(DependencyObject element, string name)
        {
            element.SetValue(DownNameProperty, name);
        }

        public static string GetLeftName(DependencyObject element)
        {
            return element.GetValue(LeftNameProperty) as string;
        }

        public static void SetLeftName(DependencyObject element, string name)
        {
            element.SetValue(LeftNameProperty, name);
        }

        public static string GetRightName(DependencyObject element)
        {
            return element.GetValue(RightNameProperty) as string;
        }

        public static void SetRightName(DependencyObject element, string name)
        {
            element.SetValue(RightNameProperty, name);
        }

        public static string GetB_Name(DependencyObject element)
        {
            return element.GetValue(B_NameProperty) as string;
        }

        public static void SetB_Name(DependencyObject element, string name)
        {
            element.SetValue(B_NameProperty, name);
        }


        #endregion

        #region .Methods..        
        /// <summary>
        /// Reports Disconnected when no primary device is set, otherwise whatever state the device
        /// last received.
        /// </summary>
        public static GamepadState State
        {
            get
            {
                var device = PrimaryDevice;
                return device == null ? GamepadState.Disconnected : device.State;
            }
        }

        /// <summary>
        /// Read again inside each press handler. Setting it to null after Initialize makes later
        /// presses from the subscribed device be dropped, but it does not unsubscribe that device.
        /// </summary>
        public static GamepadDevice PrimaryDevice
        {
            get;
            set;
        }

        public static void Initialize()
        {
            var device = Gamepad.PrimaryDevice;
            if (device == null) return;

            // The closure runs for every device press, including auto-repeats and stick-derived
            // directions raised by GamepadDevice.
            device.ButtonPressed += (s, e) =>
            {
                var currentDevice = Gamepad.PrimaryDevice;
                // Drops presses while the device's window is inactive, so a background window
                // never navigates.
                if ( currentDevice == null || !currentDevice.AttachedWindow.IsActive ) return;

                // Carries the device's button and its source (Origin, LeftStick or RightStick) so
                // default handling can tell right-stick scrolling apart from focus moves.
                var buttonPressedArgs = new GamepadButtonRoutedEventArgs() { RoutedEvent = Gamepad.ButtonPressedEvent, Button = e.Parameter, GamepadSource = e.Source};

                // Without a navigated element there is nowhere to route the event, so the press is
                // neither raised nor handled by default.
                if (NavigationProxy.NavigatedElement == null) return;
                NavigationProxy.NavigatedElement.RaiseEvent(buttonPressedArgs);   
             
                // Default navigation runs only when no routed handler set Handled.
                if(!buttonPressedArgs.Handled)
                    On_GamepadButton_Pressed(buttonPressedArgs);
            };  

        }

        /// <summary>
        /// Pages a scroll viewer in the pressed direction while it can page; otherwise it moves
        /// focus to the predicted element in that direction. Scroll viewers that host an
        /// ItemsPresenter, or cannot scroll, are skipped. Handled is set only when paging or a
        /// focus move happened, so in other cases the event keeps bubbling.
        /// </summary>
        private static void On_ScrollViewer_GamepadButton_Pressed(object sender, GamepadButtonRoutedEventArgs args)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer.Content is ItemsPresenter)
            {
                return;
            }

            if (!scrollViewer.CanScroll())
            {
                return;
            }

            switch (args.Button)
            {
                case GamepadButton.Up:
                case GamepadButton.Right:
                case GamepadButton.Down:
                case GamepadButton.Left:
                    string directionName = Enum.GetName(typeof(GamepadButton), args.Button);
                    // Builds the helper name from the enum name: Right gives CanPageRight, a
                    // static method on ScrollViewer_Utilites taking the ScrollViewer. The
                    // GamepadButton names must stay Up, Right, Down and Left for this and the Page
                    // call to resolve.
                    bool canPage = (bool)typeof(ScrollViewer_Utilites).GetMethod(String.Format("CanPage{0}", directionName)).Invoke(null, new object[] { scrollViewer });


                    if (canPage)
                    {
                        // Calls ScrollViewer's public PageUp, PageDown, PageLeft or PageRight.
                        typeof(ScrollViewer).GetMethod("Page" + directionName).Invoke(scrollViewer, new object[] { });
                        args.Handled = true;
                    }
                    else
                    {
                        IInputElement predictedElement = Get_PredictedElement(scrollViewer, directionName) as IInputElement;
                        if (predictedElement != null)
                        {
                            NavigationProxy.Navigate(predictedElement, true);
                            // Moving onto a radio button or list item through this path applies
                            // the same arrival effects as stick navigation.
                            On_TargetElement_Focused(predictedElement);

                            args.Handled = true;
                        }
                    } break;
                default: break;
            }

        }

        /// <summary>
        /// Default handling for an unhandled press, with the event's Source taken as the focused
        /// element. Right-stick directions only scroll. Other directions first give
        /// Preprocess_On_Direction a chance to consume the press, then move focus. A and B go to
        /// their own handlers, and other buttons are ignored.
        /// </summary>
        private static void On_GamepadButton_Pressed(GamepadButtonRoutedEventArgs args)
        {
            GamepadButton button = args.Button;
            IInputElement focusedElement = args.Source as IInputElement;

            switch (button)
            {
                case GamepadButton.Up:
                case GamepadButton.Right:
                case GamepadButton.Down:
                case GamepadButton.Left:
                    string directionName = Enum.GetName(typeof(GamepadButton), button);

                    // Right-stick directions never move focus, even when the focused element is
                    // not a scroll viewer.
                    if (args.GamepadSource == GamepadButtonSource.RightStick)
                    {
                        OnPress_RightStick(directionName, focusedElement); break;
                    }

                    // Sliders and plain list boxes consume directions themselves. True means the
                    // press is already dealt with.
                    bool preprocessHandled = Preprocess_On_Direction(directionName, focusedElement);
                    if (preprocessHandled)
                    {
                        break;
                    }

                    OnPress_LeftStick(focusedElement, directionName);                    
                    break;
                case GamepadButton.A: OnPress_A(focusedElement); break;
                case GamepadButton.B: OnPress_B(focusedElement); break;
                default: break;
            }

        }

        /// <summary>
        /// Scrolls one line per press through ScrollViewer's LineUp, LineDown, LineLeft or
        /// LineRight, resolved from the direction name. It does nothing unless the focused element
        /// is itself a scrollable ScrollViewer without an ItemsPresenter.
        /// </summary>
        private static void OnPress_RightStick(string directionName, IInputElement focusedElement)
        {
            if (focusedElement is ScrollViewer)
            {
                ScrollViewer scrollViewer = focusedElement as ScrollViewer;
                if (scrollViewer.Content is ItemsPresenter)
                {
                    return;
                }

                if (!scrollViewer.CanScroll())
                {
                    return;
                }

                typeof(ScrollViewer).GetMethod("Line" + directionName).Invoke(scrollViewer, new object[] { });
            }
        }

        /// <summary>
        /// Backs out one level. An open menu item's parent submenu or context menu is closed and
        /// focus returns to the parent item or the menu's PlacementTarget. A header item closes its
        /// own submenu. An item in an open combo drop-down closes the drop-down and returns focus
        /// to the ComboBox.
        /// </summary>
        private static void OnPress_B(IInputElement focusedElement)
        {
            if (focusedElement is MenuItem)
            {
                MenuItem focusedMenuItem = focusedElement as MenuItem;
                if (focusedMenuItem.Role == MenuItemRole.TopLevelItem || focusedMenuItem.Role == MenuItemRole.SubmenuItem)
                {
                    if (focusedMenuItem.Parent is MenuItem)
                    {
                        MenuItem parentMenuItem = focusedMenuItem.Parent as MenuItem;
                        parentMenuItem.IsSubmenuOpen = false;

                        NavigationProxy.Navigate(parentMenuItem, true);
                    }
                    else if (focusedMenuItem.Parent is ContextMenu)
                    {
                        ContextMenu contextMenu = focusedMenuItem.Parent as ContextMenu;
                        contextMenu.IsOpen = false;

                        NavigationProxy.Navigate(contextMenu.PlacementTarget, true);
                    }
                }
                else
                {
                    focusedMenuItem.IsSubmenuOpen = false;
                }
            }
            if (focusedElement is ComboBoxItem)
            {
                ComboBoxItem focusedComboBoxitem = focusedElement as ComboBoxItem;

                // ItemsControlFromItemContainer finds the combo box that generated this item
                // container.
                ComboBox comboBox = ItemsControl.ItemsControlFromItemContainer(focusedComboBoxitem) as ComboBox;
                if (comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = false;   
                          
                    NavigationProxy.Navigate(comboBox, true);
                }
            }
        }

        /// <summary>
        /// Activates the focused control according to its type, and ignores disabled elements. The
        /// order of checks matters: CheckBox derives from ButtonBase, so it must be tested first to
        /// be toggled directly rather than sent Enter. TextBox, ListBox and ListBoxItem
        /// deliberately get no action, and any other element receives a synthesized Enter key down.
        /// </summary>
        private static void OnPress_A(IInputElement focusedElement)
        {
            if (!focusedElement.IsEnabled)
            {
                return;
            }

            if (focusedElement is CheckBox)
            {
                var focusedCheckBox = focusedElement as CheckBox;
                // IsChecked is bool?, so true becomes false and false becomes true, while the
                // lifted negation leaves an indeterminate null unchanged.
                focusedCheckBox.IsChecked = !focusedCheckBox.IsChecked;
            }
            else if (focusedElement is ButtonBase)
            {
                KeyboardProxy.RaiseKeyDownEvent(Key.Enter);         
            }
            else if (focusedElement is MenuItem)
            {
                MenuItem focusedMenuItem = focusedElement as MenuItem;
                MenuItemRole focusedMenuItemRole = focusedMenuItem.Role;
                switch (focusedMenuItemRole)
                {
                    case MenuItemRole.TopLevelItem:                        
                        KeyboardProxy.RaiseKeyDownEvent(Key.Enter);
                        break;

                    // After activating a submenu item, walks up the parent chain to return focus
                    // to where the menu came from. For example, for an item under Recent under
                    // File, it passes Recent and stops at File, the TopLevelHeader. A context menu
                    // parent sends focus to its PlacementTarget, and any other parent ends the
                    // walk without moving focus.
                    case MenuItemRole.SubmenuItem:
                        KeyboardProxy.RaiseKeyDownEvent(Key.Enter);
                        MenuItem current = focusedMenuItem;
                        while (true)
                        {
                            if (current.Parent is MenuItem)
                            {
                                current = current.Parent as MenuItem;
                                if (current.Role == MenuItemRole.TopLevelHeader)
                                {
                                    NavigationProxy.Navigate(current, true);
                                    break;
                                }
                            }
                            else if (current.Parent is ContextMenu)
                            {
                                NavigationProxy.Navigate((current.Parent as ContextMenu).PlacementTarget, true);
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        break;

                    case MenuItemRole.TopLevelHeader:
                    case MenuItemRole.SubmenuHeader:
                        // Opens the submenu and moves focus to its first enabled entry. Only items
                        // that are MenuItem objects themselves qualify, so a submenu whose items
                        // are plain data objects leaves focus where it is.
                        focusedMenuItem.IsSubmenuOpen = true;
                        var firstEnabledItem = focusedMenuItem.ItemContainerGenerator.Items.FirstOrDefault(i => i is MenuItem && (i as MenuItem).IsEnabled) as UIElement;
                        if (firstEnabledItem != null) NavigationProxy.Navigate(firstEnabledItem, true);
                        break;

                    default:
                        break;
                }
            }
            else if (focusedElement is ComboBox)
            {
                ComboBox focusedComboBox = focusedElement as ComboBox;
                focusedComboBox.IsDropDownOpen = true;
                // Deferred at Background priority so the opened drop-down has laid out and
                // generated its item containers before ContainerFromIndex is called.
                focusedComboBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // With no selection (-1), focus goes to the first item at index 0.
                    int targetIndex = focusedComboBox.SelectedIndex != -1 ? focusedComboBox.SelectedIndex : 0;
                    NavigationProxy.Navigate(focusedComboBox.ItemContainerGenerator.ContainerFromIndex(targetIndex) as ComboBoxItem, true);
                }), DispatcherPriority.Background);
            }
            else if( focusedElement is ComboBoxItem)
            {
                var focusedComboBoxItem = focusedElement as ComboBoxItem;
                // Selecting the item commits it to the combo box; the drop-down is then closed and
                // focus returns to the combo box.
                focusedComboBoxItem.IsSelected = true;

                ComboBox attachedComboBox = ItemsControl.ItemsControlFromItemContainer(focusedComboBoxItem) as ComboBox;

                attachedComboBox.IsDropDownOpen = false;

                NavigationProxy.Navigate(attachedComboBox, true);
            }
            else if (focusedElement is TextBox || focusedElement is ListBox || focusedElement is ListBoxItem)
            {
            }
            else
            {
                KeyboardProxy.RaiseKeyDownEvent(Key.Enter);
            }
        }

        /// <summary>
        /// Returns true when the focused control consumed the direction. A horizontal slider maps
        /// Left and Right to a large decrease and increase, and a vertical slider maps Up and Down
        /// to a large increase and decrease. Other directions on a slider return false, so focus
        /// can leave it. The list box branch matches only the exact ListBox type, not subclasses.
        /// It moves from the container RelocateContainer returns and reports true only if a next
        /// element was found.
        /// </summary>
        private static bool Preprocess_On_Direction(string directionName, IInputElement focusedElement)
        {
            if (focusedElement is Slider)
            {
                Slider focusedSlider = focusedElement as Slider;
                if (focusedSlider.Orientation == Orientation.Horizontal)
                {
                    switch (directionName)
                    {
                        case "Left": { Slider.DecreaseLarge.Execute(null, focusedSlider); return true; }
                        case "Right": { Slider.IncreaseLarge.Execute(null, focusedSlider); return true; }
                    }
                }
                else
                {
                    switch (directionName)
                    {
                        case "Up": { Slider.IncreaseLarge.Execute(null, focusedSlider); return true; }
                        case "Down": { Slider.DecreaseLarge.Execute(null, focusedSlider); return true; }
                    }
                }
            }
            else if (focusedElement.GetType() == typeof(ListBox))
            {
                var focusedListBox = focusedElement as ListBox;
                if (focusedListBox.HasItems)
                {
                    ListBoxItem current = focusedListBox.RelocateContainer();
                    if (current != null)
                    {
                        // OnPress_LeftStick already navigates, so a non-null result means focus
                        // moved.
                        return OnPress_LeftStick(current, directionName) != null;
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Moves focus one step in the direction and applies arrival effects. It returns the
        /// element moved to, or null when nothing was found, in which case focus stays put.
        /// </summary>
        public static IInputElement OnPress_LeftStick(IInputElement focusedElement, string directionName)
        {
            IInputElement result = FindNextNavigationElement(focusedElement, directionName);

            if (result != null)
            {
                NavigationProxy.Navigate(result, true);
                On_TargetElement_Focused(result);
            }

            return result;
        }

        /// <summary>
        /// A named target from the direction name property takes precedence over WPF's
        /// PredictFocus. A UIElement that is not Visible is skipped by searching again from it in
        /// the same direction, so a row of collapsed elements is stepped over. Content elements are
        /// returned without a visibility check.
        /// </summary>
        private static IInputElement FindNextNavigationElement(IInputElement focusedElement, string directionName)
        {
            IInputElement currentPredictedElement = GetAppointedTargetFocusElement(focusedElement, directionName) as IInputElement;
            if (currentPredictedElement == null)
            {
                currentPredictedElement = Get_PredictedElement(focusedElement, directionName) as IInputElement;
            }

            UIElement currentPredictedUIElement = currentPredictedElement as UIElement;
            if (currentPredictedUIElement != null && currentPredictedUIElement.Visibility != Visibility.Visible)
            {
                return FindNextNavigationElement(currentPredictedElement, directionName);
            }

            return currentPredictedElement;
        }

        /// <summary>
        /// Applies arrival effects after a focus move. ComboBoxItem is tested before ListBoxItem
        /// because it derives from ListBoxItem; moving through an open drop-down therefore does not
        /// change its selection, while A does. Arriving on a ListBox passes focus into its selected
        /// item, or its first item, and selects it.
        /// </summary>
        private static void On_TargetElement_Focused(IInputElement targetElement)
        {
            if (targetElement is RadioButton)
            {
                RadioButton targetRadioButton = targetElement as RadioButton;
                if (targetRadioButton.IsEnabled)
                {
                    // Raises Click for any listeners, then runs the radio button's command through
                    // VisualUtilities; only enabled radio buttons get either.
                    targetRadioButton.RaiseEvent(new RoutedEventArgs(RadioButton.ClickEvent));
                    VisualUtilities.Execute_ButtonCommand(targetRadioButton);
                }
            }
            else if (targetElement is ComboBoxItem)
            {
            }
            else if (targetElement is ListBoxItem)
            {
                var focusedListboxItem = targetElement as ListBoxItem;
                focusedListboxItem.IsSelected = true;
            }
            else if (targetElement is ListBox)
            {
                var focusedListBox = targetElement as ListBox;

                if (focusedListBox.Items != null && focusedListBox.Items.Count > 0)
                {
                    // With nothing selected (-1), the first item is chosen.
                    int targetIndex = focusedListBox.SelectedIndex == -1 ? 0 : focusedListBox.SelectedIndex;

                    ListBoxItem targetContainer = focusedListBox.ItemContainerGenerator.ContainerFromIndex(targetIndex) as ListBoxItem;
                    if (targetContainer != null)
                    {
                        NavigationProxy.Navigate(targetContainer, true);
                        targetContainer.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// The direction name is parsed into FocusNavigationDirection; Up, Down, Left and Right
        /// parse directly, and any other name returns null. Content elements and UI elements each
        /// use their own PredictFocus.
        /// </summary>
        private static DependencyObject Get_PredictedElement(IInputElement focusedElement, string directionName)
        {
            FocusNavigationDirection direciton;
            if (Enum.TryParse<FocusNavigationDirection>(directionName, out direciton))
            {
                if (focusedElement is ContentElement)
                {
                    return (focusedElement as ContentElement).PredictFocus(direciton);
                }

                return (focusedElement as UIElement).PredictFocus(direciton);
            }

            return null;
        }

        /// <summary>
        /// Resolves the direction name property of the focused element, such as
        /// "OkButton,CancelButton", and returns the first named element that is enabled, focusable
        /// and, if a UIElement, visible. If OkButton is disabled, CancelButton is returned. Entries
        /// are split on commas only, so any spaces around a name become part of the name searched
        /// for. Null is returned when no candidate qualifies.
        /// </summary>
        public static DependencyObject GetAppointedTargetFocusElement(IInputElement focusedElement, string directionName)
        {
            //Find from Focused Element's Name Property
            string getAppointedTargetName = typeof(Gamepad).GetMethod(String.Format("Get{0}Name", directionName))
                                                           .Invoke(null, new object[] { focusedElement }) as string;

            List<string> getAppointedTargetNames = new List<string>();
            if (!string.IsNullOrWhiteSpace(getAppointedTargetName))
            {
                getAppointedTargetNames.AddRange(getAppointedTargetName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }

            foreach (var targetName in getAppointedTargetNames)
            {
                DependencyObject target = GetAppointedTargetFocusElement(targetName);

                if (target is IInputElement)
                {
                    var targetInputElement = target as IInputElement;
                    if (targetInputElement.IsEnabled && targetInputElement.Focusable)
                    {
                        if (!(targetInputElement is UIElement) || (targetInputElement as UIElement).IsVisible)
                        {
                            return target;
                        }
                    }
                }
            }

            return null;
        }

        public static DependencyObject GetAppointedTargetFocusElement(string predictElementName)
        {
            // The empty name returns null before any tree search.
            if (predictElementName == string.Empty)
            {
                return null;
            }

            //Find Target Element from Window
            Window activeWindow = null;
            // If several windows report active, the last one in Application.Current.Windows is
            // searched.
            foreach (Window appWindowActual in Application.Current.Windows)
            {
                if (appWindowActual.IsActive)
                {
                    activeWindow = appWindowActual;
                }
            }

            // Matches on the Name of either a FrameworkElement or a FrameworkContentElement, and
            // returns whatever element FindInVisualTree yields for that predicate.
            var ret = VisualUtilities.FindInVisualTree<DependencyObject>(activeWindow, fe
                                          => fe is FrameworkElement ?
                                          (fe as FrameworkElement).Name == predictElementName :
                                          fe is FrameworkContentElement && (fe as FrameworkContentElement).Name == predictElementName);
            return ret;
        }
        #endregion
    }

    /// <summary>
    /// Routed payload for ButtonPressed: the button plus its source, which is Origin for physical
    /// buttons and their auto-repeats, and LeftStick or RightStick for directions derived from a
    /// stick.
    /// </summary>
    public class GamepadButtonRoutedEventArgs : RoutedEventArgs
    {
        public GamepadButton Button
        {
            get;
            set;
        }

        public GamepadButtonSource GamepadSource
        {
            get;
            set;
        }
    }
}
