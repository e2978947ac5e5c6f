/*
 * Attached properties that add behaviour to WPF controls from markup. IsOpen animates the width of
 * a TextBox's content host and uses IsShow to flag whether the content should be visible.
 * IsSwitchToggleButton adds a drag-to-switch behaviour to a ToggleButton, moving its knob with a
 * TranslateTransform. IsTileListBox hooks key, mouse and gamepad input so that the ListBox selects
 * the container returned by RelocateContainer. IsTileListBoxItem attaches focus and hover
 * operations to each item once it has loaded. TextTrim, HorizontalScrollBarMargin and Glow only
 * store values, with no change handler in this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Ixtelin.Evnelia.Services.WindowsSystem;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Attaches
{
    public class AttachedProperties
    {
        /// <summary>
        /// IsShow is registered without metadata, so it defaults to false. The IsOpen logic sets it
        /// to mark when the TextBox content should show.
        /// </summary>
        public static readonly DependencyProperty IsShowProperty = DependencyProperty.RegisterAttached("IsShow", typeof (bool), typeof (AttachedProperties));

        public static bool GetIsShow(DependencyObject obj)
        {
            return ((bool) obj.GetValue(IsShowProperty));
        }

        public static void SetIsShow(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowProperty, value);
        }


        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.RegisterAttached("IsOpen", typeof (bool), typeof (AttachedProperties), new PropertyMetadata(false, OnIsOpen));

        public static bool GetIsOpen(DependencyObject obj)
        {
            return ((bool) obj.GetValue(IsOpenProperty));
        }

        public static void SetIsOpen(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// The bool returned by IsOpenForTextBox is ignored here, so setting IsOpen on something
        /// other than a TextBox does nothing.
        /// </summary>
        private static void OnIsOpen(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var isOpen = (bool) e.NewValue;
            IsOpenForTextBox(d, isOpen);
        }

        /// <summary>
        /// Returns false for anything that is not a TextBox. If the template is missing or has no
        /// PART_ContentHost, IsShow is switched at once with no animation.
        /// </summary>
        private static bool IsOpenForTextBox(DependencyObject d, bool isOpen)
        {
            if (!(d is TextBox))
            {
                return false;
            }

            var that = d as TextBox;
            // FindName only finds parts after the template has been applied, so a TextBox that is
            // not yet templated takes the immediate path below.
            var contentHost = that.Template == null ? null : that.Template.FindName("PART_ContentHost", that) as FrameworkElement;
            if (contentHost == null)
            {
                SetIsShow(that, isOpen);
                return true;
            }

            var fullWidth = 500.0;
            // Opening animates the host width from 0 to 500 and closing from 500 to 0, over 0.2 s.
            // FillBehavior defaults to HoldEnd, so the width stays at the final value.
            var widthAnimation = new DoubleAnimation { From = isOpen ? 0 : fullWidth, To = isOpen ? fullWidth : 0, Duration = new Duration(TimeSpan.FromSeconds(0.2)) };
            // When opening, IsShow is set before the animation so the content is visible while it
            // grows. When closing, it is cleared only in Completed, so the content stays visible
            // while it shrinks.
            if (isOpen)
            {
                SetIsShow(that, true);
            }
            else
            {
                // The handler is declared as null first so the lambda can refer to itself and
                // unsubscribe after it runs once.
                EventHandler completedHandler = null;
                completedHandler = (cs, ce) =>
                {
                    widthAnimation.Completed -= completedHandler;
                    SetIsShow(that, false);
                };
                widthAnimation.Completed += completedHandler;
            }
            contentHost.BeginAnimation(FrameworkElement.WidthProperty, widthAnimation);

            return true;
        }


        /// <summary>
        /// TextTrim defaults to TextTrimming.None and has no change callback.
        /// </summary>
        public static readonly DependencyProperty TextTrimProperty = DependencyProperty.RegisterAttached("TextTrim", typeof (TextTrimming), typeof (AttachedProperties), new PropertyMetadata(TextTrimming.None));

        public static TextTrimming GetTextTrim(DependencyObject obj)
        {
            return ((TextTrimming) obj.GetValue(TextTrimProperty));
        }

        public static void SetTextTrim(DependencyObject obj, TextTrimming value)
        {
            obj.SetValue(TextTrimProperty, value);
        }


        public static readonly DependencyProperty HorizontalScrollBarMarginProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarMargin", typeof (Thickness), typeof (AttachedProperties));

        public static Thickness GetHorizontalScrollBarMargin(DependencyObject obj)
        {
            return ((Thickness) obj.GetValue(HorizontalScrollBarMarginProperty));
        }

        public static void SetHorizontalScrollBarMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(HorizontalScrollBarMarginProperty, value);
        }


        public static readonly DependencyProperty GlowProperty = DependencyProperty.RegisterAttached("Glow", typeof (Brush), typeof (AttachedProperties));

        public static Brush GetGlow(DependencyObject obj)
        {
            return (Brush) obj.GetValue(GlowProperty);
        }

        public static void SetGlow(DependencyObject obj, Brush value)
        {
            obj.SetValue(GlowProperty, value);
        }


        public static readonly DependencyProperty IsSwitchToggleButtonProperty = DependencyProperty.RegisterAttached("IsSwitchToggleButton", typeof (bool), typeof (AttachedProperties), new PropertyMetadata(false, OnIsSwitchToggleButton));

        public static bool GetIsSwitchToggleButton(DependencyObject obj)
        {
            return ((bool) obj.GetValue(IsSwitchToggleButtonProperty));
        }

        public static void SetIsSwitchToggleButton(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSwitchToggleButtonProperty, value);
        }

        /// <summary>
        /// AddBehavior is called on every change of the value, true or false. d is passed as a
        /// ToggleButton, so any other element type arrives as null.
        /// </summary>
        private static void OnIsSwitchToggleButton(DependencyObject d, DependencyPropertyChangedEventArgs arg)
        {
            var on = (bool) arg.NewValue;

            VisualUtilities.AddBehavior<AnimateSwitchingBehavior>(d as ToggleButton);
        }


        /// <summary>
        /// Gives a templated ToggleButton a draggable knob. DragStarted records the geometry,
        /// DragDelta moves the knob up to half the panel width, and DragCompleted snaps it to one
        /// side, raising a click when the side no longer matches IsChecked.
        /// </summary>
        private class AnimateSwitchingBehavior : System.Windows.Interactivity.Behavior<ToggleButton>
        {
            private ToggleButton _switcher;
            private System.Windows.Shapes.Rectangle _switchKnob;
            private Thumb _switchThumb;
            private Grid _rootPanel;

            /// <summary>
            /// Half of RootPanel's width is the knob's travel distance. It is refreshed at each
            /// drag start.
            /// </summary>
            private double _halfOfActualWidth;
            /// <summary>
            /// True when the knob sits in grid column 0. This decides which drag direction is
            /// allowed.
            /// </summary>
            private bool _isKnobOnLeft;

            private TranslateTransform _translateOfKnob;

            protected override void OnAttached()
            {
                base.OnAttached();
                _switcher = AssociatedObject;

                VisualUtilities.RaiseInLoaded(_switcher, Core);
            }

            private void Core()
            {
                // ApplyTemplate builds the template's visual tree first, so the three
                // GetTemplatePart lookups can find their named parts.
                _switcher.ApplyTemplate();
                _switchKnob = VisualUtilities.GetTemplatePart<System.Windows.Shapes.Rectangle>(_switcher, "SwitchKnob");
                _switchThumb = VisualUtilities.GetTemplatePart<Thumb>(_switcher, "SwitchThumb");
                _rootPanel = VisualUtilities.GetTemplatePart<Grid>(_switcher, "RootPanel");

                _switchThumb.DragStarted += SwitchThumb_DragStarted;
                _switchThumb.DragCompleted += SwitchThumb_DragCompleted;
                _switchThumb.DragDelta += SwitchThumb_DragDelta;
            }

            /// <summary>
            /// Raises Click before flipping IsChecked. Because IsChecked is a bool?, the ! operator
            /// leaves a null value null.
            /// </summary>
            private void RaiseClickEvent()
            {
                _switcher.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                _switcher.IsChecked = !_switcher.IsChecked;
            }

            private void SwitchThumb_DragDelta(object sender, DragDeltaEventArgs e)
            {
                var horizontalOffset = e.HorizontalChange;
                var isMovable = new Func<bool>(() =>
                {
                    // Example: with half width 30 and the knob on the left, an offset of 10 moves
                    // it. An offset of 35 or -5 is rejected, and the knob keeps its last accepted
                    // X.
                    var isMovableOfRight = horizontalOffset > 0 && (horizontalOffset < _halfOfActualWidth);
                    var isMovableOfLeft = horizontalOffset < 0 && (horizontalOffset > -_halfOfActualWidth);
                    return _isKnobOnLeft ? isMovableOfRight : isMovableOfLeft;
                });

                if (isMovable())
                {
                    _translateOfKnob.X = horizontalOffset;
                }
            }

            private void SwitchThumb_DragCompleted(object sender, DragCompletedEventArgs e)
            {
                // An X of 0 means no movement was accepted, so the drag is treated as a plain
                // click that toggles the switch.
                if (_translateOfKnob.X == 0)
                {
                    RaiseClickEvent();
                    return;
                }

                // x is the knob centre measured from the left, with the right start shifted by
                // half the width. Example: knob 20, half 30, starting left, X=25 gives 35, so it
                // is not left and snaps to 30. Starting right, X=-25 gives 15, so it is left and
                // snaps to -30.
                var x = _switchKnob.ActualWidth / 2 + _translateOfKnob.X;
                if (!_isKnobOnLeft)
                {
                    x += _halfOfActualWidth;
                }
                var hasArrivedLeft = x < _halfOfActualWidth;

                // From the left, 0 returns the knob home and the half width carries it right. From
                // the right, the negative half width carries it left and 0 returns it home.
                var to = _isKnobOnLeft
                    ? hasArrivedLeft ? 0 : _halfOfActualWidth
                    : hasArrivedLeft ? -_halfOfActualWidth : 0;
                // FillBehavior.Stop releases X when the animation ends. The Completed handler then
                // sets the base X to 0, so no offset remains after the state is updated.
                var toDestAnimation = new DoubleAnimation {
                    To = to,
                    FillBehavior = FillBehavior.Stop,
                    Duration = new Duration(TimeSpan.FromSeconds(0.2))
                };
                EventHandler completedHandler = null;
                completedHandler = (cs, ce) =>
                {
                    toDestAnimation.Completed -= completedHandler;
                    // A knob ending on the right means checked. When IsChecked differs,
                    // RaiseClickEvent raises Click and flips the value.
                    if (_switcher.IsChecked != !hasArrivedLeft)
                    {
                        RaiseClickEvent();
                    }
                    _translateOfKnob.X = 0;
                };
                toDestAnimation.Completed += completedHandler;
                _translateOfKnob.BeginAnimation(TranslateTransform.XProperty, toDestAnimation);
            }

            private void SwitchThumb_DragStarted(object sender, DragStartedEventArgs e)
            {
                // Measuring at every drag start picks up any resize between drags. A fresh
                // TranslateTransform replaces the previous one, so X starts at 0.
                _halfOfActualWidth = _rootPanel.ActualWidth / 2;
                _isKnobOnLeft = Grid.GetColumn(_switchKnob) == 0;
                _switchKnob.RenderTransform = _translateOfKnob = new TranslateTransform();
            }
        }


        /// <summary>
        /// Sets the switch's MinWidth to twice the wider of the On and Off text blocks, margins
        /// included, and recomputes it whenever either text changes.
        /// </summary>
        private class AdjustWidthBehavior : System.Windows.Interactivity.Behavior<ToggleButton>
        {
            private ToggleButton _switcher;

            protected override void OnAttached()
            {
                base.OnAttached();
                _switcher = AssociatedObject;

                VisualUtilities.RaiseInLoaded(_switcher, Core);
            }

            private void Core()
            {
                var onTextBlock = VisualUtilities.GetTemplatePart<TextBlock>(_switcher, "On");
                var offTextBlock = VisualUtilities.GetTemplatePart<TextBlock>(_switcher, "Off");
                Func<FrameworkElement, double> getWidth = c =>
                {
                    // Measuring against an unbounded size gives the natural width. Example: On is
                    // 40 wide with margins 4 and 4, giving 48. Off is 30 wide plus 8, giving 38.
                    // MinWidth becomes 96.
                    c.Measure(new Size(double.MaxValue, double.MaxValue));
                    return c.DesiredSize.Width + c.Margin.Left + c.Margin.Right;
                };
                var updateWidthOfSwitcher = new Action(() =>
                {
                    var width = getWidth(onTextBlock);
                    if (width < getWidth(offTextBlock))
                    {
                        width = getWidth(offTextBlock);
                    }
                    _switcher.MinWidth = width*2;
                });

                updateWidthOfSwitcher();

                var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof (TextBlock));
                // Both text blocks share one descriptor for TextProperty, so editing either text
                // reruns the same width update.
                dpd.AddValueChanged(onTextBlock, (s, e) => updateWidthOfSwitcher());
                dpd.AddValueChanged(offTextBlock, (s, e) => updateWidthOfSwitcher());
            }
        }


        /// <summary>
        /// Has no explicit default, so the value starts as false.
        /// </summary>
        public static readonly DependencyProperty IsTileListBoxProperty = DependencyProperty.RegisterAttached("IsTileListBox", typeof (bool), typeof (AttachedProperties), new PropertyMetadata(OnIsTileListBox));

        public static bool GetIsTileListBox(DependencyObject obj)
        {
            return ((bool) obj.GetValue(IsTileListBoxProperty));
        }

        public static void SetIsTileListBox(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTileListBoxProperty, value);
        }

        /// <summary>
        /// Holds the action that removes each ListBox's input handlers. The weak key means an entry
        /// does not keep its ListBox alive.
        /// </summary>
        private static readonly ConditionalWeakTable<ListBox, Action> SelectionDetachers = new ConditionalWeakTable<ListBox, Action>();

        /// <summary>
        /// Any existing handlers are removed first, so setting true again does not stack a second
        /// set. Setting false only detaches.
        /// </summary>
        private static void OnIsTileListBox(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as ListBox;
            Action detach;
            if (SelectionDetachers.TryGetValue(that, out detach))
            {
                detach();
                SelectionDetachers.Remove(that);
            }
            if ((bool) e.NewValue)
            {
                HandleSelection(that);
            }
        }

        /// <summary>
        /// Selects once right away, then again on Enter, a left mouse press, or gamepad A or X.
        /// </summary>
        private static void HandleSelection(ListBox that)
        {
            SelectNavigatedContainer(that);

            var keyHandler = new KeyEventHandler((s, e) =>
            {
                if (e.Key == Key.Return)
                {
                    SelectNavigatedContainer(that);
                }
            });
            var mouseHandler = new MouseButtonEventHandler((s, e) =>
            {
                SelectNavigatedContainer(that);
            });
            var gamepadHandler = new GamepadButtonEventHandler((s, e) =>
            {
                var btn = e.Button;
                if (btn == GamepadButton.A || btn == GamepadButton.X)
                {
                    SelectNavigatedContainer(that);
                }
            });
            // Passing true for handledEventsToo lets these handlers run even after inner elements
            // mark the preview events handled.
            that.AddHandler(UIElement.PreviewKeyDownEvent, keyHandler, true);
            that.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, mouseHandler, true);
            that.AddHandler(Gamepad.ButtonPressedEvent, gamepadHandler, true);
            // The detach action captures the same delegate instances, which RemoveHandler needs to
            // match the registered handlers.
            SelectionDetachers.Add(that, () =>
            {
                that.RemoveHandler(UIElement.PreviewKeyDownEvent, keyHandler);
                that.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, mouseHandler);
                that.RemoveHandler(Gamepad.ButtonPressedEvent, gamepadHandler);
            });
        }

        /// <summary>
        /// If RelocateContainer returns null, nothing is selected.
        /// </summary>
        private static void SelectNavigatedContainer(ListBox that)
        {
            var navigatedContainer = that.RelocateContainer();
            if (navigatedContainer != null)
            {
                navigatedContainer.IsSelected = true;
            }
        }


        public static readonly DependencyProperty IsTileListBoxItemProperty = DependencyProperty.RegisterAttached("IsTileListBoxItem", typeof (bool), typeof (AttachedProperties), new PropertyMetadata(OnIsTileListBoxItem));

        public static bool GetIsTileListBoxItem(DependencyObject obj)
        {
            return ((bool) obj.GetValue(IsTileListBoxItemProperty));
        }

        public static void SetIsTileListBoxItem(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTileListBoxItemProperty, value);
        }

        /// <summary>
        /// d is passed as a ListBoxItem, so another element type arrives as null. The decoration
        /// runs on every change of the value.
        /// </summary>
        private static void OnIsTileListBoxItem(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileDecorator.Decorate(d as ListBoxItem);
        }

        /// <summary>
        /// Waits for an item's first Loaded event, then attaches the focus-enlarge and
        /// mouse-enter-to-focus operations to it.
        /// </summary>
        private class TileDecorator
        {
            public static void Decorate(ListBoxItem raw)
            {
                raw.Loaded += OnLoaded;
            }

            private static void OnLoaded(object sender, RoutedEventArgs e)
            {
                var raw = sender as ListBoxItem;
                // Unsubscribing here means a later Loaded of the same item does not attach a
                // second set of operations.
                raw.Loaded -= OnLoaded;
                var lbps = new System.Collections.Generic.List<ListBoxOperation>
                {
                    new FocusEnlargeOperation(),
                    new MouseEnterToFocusOperation(),
                };

                foreach (var lbp in lbps)
                {
                    lbp.Attach(raw);
                }
            }
        }

        /// <summary>
        /// Marks its own item selected on Enter, a left mouse press, or gamepad A or X, including
        /// events already handled below it.
        /// </summary>
        private class SelectOperation : ListBoxOperation
        {
            protected override void OnAttached()
            {
                AssociatedObject.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler((s, e) =>
                {
                    if (e.Key == Key.Return)
                    {
                        AssociatedObject.IsSelected = true;
                    }
                }), true);

                AssociatedObject.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) =>
                {
                    AssociatedObject.IsSelected = true;
                }), true);

                AssociatedObject.AddHandler(Gamepad.ButtonPressedEvent, new GamepadButtonEventHandler((s, e) =>
                {
                    var btn = e.Button;
                    if (btn == GamepadButton.A || btn == GamepadButton.X)
                    {
                        AssociatedObject.IsSelected = true;
                    }
                }), true);
            }

            protected override void OnDetaching()
            {
            }
        }

        /// <summary>
        /// On keyboard focus, animates the item's template root to a margin of -16,-8, making it 32
        /// px wider and 16 px taller, and calls AlignWithEdge with -24. Losing focus animates the
        /// margin back to zero.
        /// </summary>
        private class FocusEnlargeOperation : ListBoxOperation
        {
            protected override void OnAttached()
            {
                AssociatedObject.GotKeyboardFocus += (ks, ke) =>
                {
                    var that = ks as ListBoxItem;
                    Enlarge(that);
                    VisualUtilities.AlignWithEdge(that, -24);
                };
                AssociatedObject.LostKeyboardFocus += (ks, ke) => Shrink(ks as ListBoxItem);

                // An item that is already focused missed GotKeyboardFocus, so it is enlarged
                // immediately.
                if (AssociatedObject.IsFocused)
                {
                    Enlarge(AssociatedObject);
                }
            }

            protected override void OnDetaching()
            {
            }

            private void Shrink(ListBoxItem that)
            {
                var root = GetTemplateRoot(that);
                if (root != null)
                {
                    root.BeginAnimation(FrameworkElement.MarginProperty, GetMarginAnimation(new Thickness()));
                }
            }

            private void Enlarge(ListBoxItem that)
            {
                var root = GetTemplateRoot(that);
                if (root != null)
                {
                    root.BeginAnimation(FrameworkElement.MarginProperty, GetMarginAnimation(new Thickness(-16, -8, -16, -8)));
                }
            }

            /// <summary>
            /// Returns the first FrameworkElement child, or null when there are no children, such
            /// as before the template is applied. Callers pass the associated item, so the count
            /// and the children come from the same element.
            /// </summary>
            private FrameworkElement GetTemplateRoot(FrameworkElement parent)
            {
                var count = VisualTreeHelper.GetChildrenCount(parent);

                FrameworkElement fe = null;
                for (int i = 0; i < count; i++)
                {
                    fe = VisualTreeHelper.GetChild(AssociatedObject, i) as FrameworkElement;
                    if (fe != null)
                    {
                        break;
                    }
                }

                return fe;
            }

            /// <summary>
            /// With no From, each animation starts from the current margin. A focus change
            /// mid-animation therefore continues from where the margin is.
            /// </summary>
            private AnimationTimeline GetMarginAnimation(Thickness t)
            {
                return new ThicknessAnimation { To = t, Duration = new Duration(TimeSpan.FromSeconds(0.2)) };
            }
        }

        /// <summary>
        /// Sets the item's ZIndex to 1 while it has focus and 0 otherwise. It recomputes on
        /// GotFocus, LostFocus and any property change of a DataContext that implements
        /// INotifyPropertyChanged.
        /// </summary>
        private class TopMostOperation : ListBoxOperation
        {
            protected override void OnAttached()
            {
                AssociatedObject.GotFocus += _associateObject_GotFocus;
                AssociatedObject.LostFocus += _associateObject_LostFocus;
                var dataContext = AssociatedObject.DataContext as System.ComponentModel.INotifyPropertyChanged;
                if (dataContext != null)
                {
                    dataContext.PropertyChanged += OnDataContext_PropertyChanged;
                }
                SetZIndex();
            }

            protected override void OnDetaching()
            {
            }

            private void _associateObject_LostFocus(object sender, RoutedEventArgs e)
            {
                SetZIndex();
            }

            private void _associateObject_GotFocus(object sender, RoutedEventArgs e)
            {
                SetZIndex();
            }

            private void ClearSelection() {
                var ancestor = AssociatedObject.FindAncestor<ListBox>();
                ancestor.SelectedIndex = -1;
            }

            private void SetZIndex()
            {
                // The update goes through Dispatcher.BeginInvoke, so IsFocused is read after the
                // current event has finished processing.
                Action updateZIndex = () => Panel.SetZIndex(AssociatedObject, AssociatedObject.IsFocused ? 1 : 0);
                AssociatedObject.Dispatcher.BeginInvoke(updateZIndex);
            }

            private void OnDataContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                SetZIndex();
            }
        }

        private class MouseEnterToFocusOperation : ListBoxOperation
        {
            protected override void OnAttached()
            {
                AssociatedObject.MouseEnter += OnMouseEnter;
            }

            protected override void OnDetaching()
            {
            }

            /// <summary>
            /// Hovering navigates to the item only while the application's main window is active,
            /// so moving the mouse over an inactive window changes nothing.
            /// </summary>
            private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
            {
                if (System.Windows.Application.Current.MainWindow.IsActive)
                {
                    NavigationProxy.Navigate(AssociatedObject, true);
                }
            }
        }


        /// <summary>
        /// A small behaviour base for ListBoxItems. Attach stores the item, which is null when the
        /// object is not a ListBoxItem, and then calls OnAttached. Detach calls OnDetaching before
        /// clearing the item, so subclasses can still reach it.
        /// </summary>
        private abstract class ListBoxOperation
        {
            private ListBoxItem _associateObject;

            public ListBoxItem AssociatedObject
            {
                get { return _associateObject; }
            }

            public void Attach(DependencyObject dependencyObject)
            {
                _associateObject = dependencyObject as ListBoxItem;
                OnAttached();
            }

            public void Detach()
            {
                OnDetaching();
                _associateObject = null;
            }

            protected abstract void OnAttached();
            protected abstract void OnDetaching();

            ~ListBoxOperation()
            {
            }
        }
    }


}
