/*
 * Sizes a panel to a shared width when its trigger fires. KeepSameWidthAction sets the panel's
 * Width either to one target element's desired width or to the widest of the children that opt in
 * through the DoesConcernYourWidth attached property. KeepSameWidthHelper does the measuring: most
 * elements are measured with unbounded space, while toggle buttons whose local Style is a resource
 * reference keyed "Switch.ToggleButtonStyle" are sized from their On and Off text blocks. Style
 * detection reads the raw local value and converts a resource reference expression back to its
 * markup extension to recover the key.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Ixtelin.Evnelia.Services.WindowsSystem;

namespace Ixtelin.Evnelia.Toolkit.Actions
{
    public class KeepSameWidthAction : TriggerAction<Panel>
    {
        /// <summary>
        /// Defaults to true, so every child counts toward the widest-child width unless this is set
        /// to false on it.
        /// </summary>
        public static readonly DependencyProperty DoesConcernYourWidthProperty =
          DependencyProperty.RegisterAttached(
           "DoesConcernYourWidth",
           typeof(bool),
           typeof(KeepSameWidthAction),
           new PropertyMetadata(true));

        public static bool GetDoesConcernYourWidth(DependencyObject obj)
        {
            return (bool)obj.GetValue(DoesConcernYourWidthProperty);
        }

        public static void SetDoesConcernYourWidth(DependencyObject obj, bool value)
        {
            obj.SetValue(DoesConcernYourWidthProperty, value);
        }

        /// <summary>
        /// When set, child measurement is skipped and the panel copies this element's desired width
        /// instead.
        /// </summary>
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register("TargetElement", typeof(UIElement), typeof(KeepSameWidthAction));

        public UIElement TargetElement
        {
            get { return (UIElement)GetValue(TargetElementProperty); }
            set { SetValue(TargetElementProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // Width is assigned once per invocation, not bound, so later content changes need the
            // trigger to fire again to resize.
            this.AssociatedObject.Width = this.TargetElement != null ? this.TargetElement.GetDesiredWidth() : this.AssociatedObject.GetMaxWidthOfChild();
        }
    }
    public static class KeepSameWidthHelper
    {
        public static double GetMaxWidthOfChild(this Panel panel)
        {
            // Starts at 0, so a panel with no opted-in children gets Width 0.
            double result = 0;
            foreach(UIElement child in panel.Children)
            {
                if(KeepSameWidthAction.GetDoesConcernYourWidth(child))
                {
                    double width = child.GetDesiredWidth();
                    if (width > result)
                    {
                        result = width;
                    }
                }
            }

            // A finite MaxWidth caps the result, e.g. widest child 240 with MaxWidth 200 returns
            // 200; an infinite MaxWidth leaves the result uncapped.
            if (double.IsInfinity(panel.MaxWidth) == false &&
                 panel.MaxWidth < result)
            {
                return panel.MaxWidth;
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// Shared converter that turns a ResourceReferenceExpression back into a markup extension
        /// so its resource key can be read.
        /// </summary>
        static TypeConverter resourceKeyTypeConverter = new ResourceReferenceExpressionConverter();

        public static double GetDesiredWidth (this UIElement element)
        {
            // Switch-styled toggle buttons are sized from their On/Off labels instead of by
            // measuring the whole button.
            if (IsSwitchToggleButton(element))
            {
                return GetWidthOfSwitchToggleButton(element as ToggleButton);
            }

            // Unbounded measurement yields the element's natural width, independent of the current
            // layout.
            element.Measure(new System.Windows.Size(double.MaxValue, double.MaxValue));
            return element.DesiredSize.Width;
        }

    static bool IsSwitchToggleButton(UIElement candidate)
        {
            // Matches only a locally set Style that is a resource reference with exactly this
            // string key; a non-string key gives null, which never matches.
            return GetResourceKey(candidate,FrameworkElement.StyleProperty) == "Switch.ToggleButtonStyle";
        }

        /// <summary>
        /// Returns the widest item container plus the combo box's left and right padding, e.g.
        /// widest item 120 with padding 4 and 4 gives 128.
        /// </summary>
        static double GetWidthOfComboBox(ComboBox comboBox)
        {
            var maxWidth = 0d;

            var generator = comboBox.ItemContainerGenerator;
            //there are two kind of datasource, one is simple string array or list,another is complex datasource which depends on the expression specified, bellow code  gerateing all containers in first time which is fit for both kind of datasource.
            if (generator.Status == GeneratorStatus.NotStarted)
            {
                //it will force comboBox Initialize  the container.
                comboBox.IsDropDownOpen = true;
                comboBox.IsDropDownOpen = false;
            }

            foreach (var item in generator.Items)
            {
                //if item is container, then direct use item
                ComboBoxItem container = null;

                // Items that already are ComboBoxItem instances serve as their own containers;
                // other items are looked up through the generator.
                if(item is ComboBoxItem)
                {
                    container = item as ComboBoxItem;
                }
                else
                {
                    container = generator.ContainerFromItem(item) as ComboBoxItem;
                }
                container.Measure(new Size(double.MaxValue, double.MaxValue));
                if (maxWidth < container.DesiredSize.Width)
                {
                    maxWidth = container.DesiredSize.Width;
                }
            }

            //the padding
            var wrapper = comboBox.Padding.Left + comboBox.Padding.Right;

            return maxWidth + wrapper;
        }

        static double GetWidthOfSwitchToggleButton(ToggleButton switcher)
        {
            // Relies on the switch's visual tree holding TextBlocks named On and Off.
            var textblockOfOn = VisualUtilities.FindInVisualTree<TextBlock>(switcher, e => e.Name == "On", 0);
            var textblockOfOff = VisualUtilities.FindInVisualTree<TextBlock>(switcher, e => e.Name == "Off", 0);

            textblockOfOn.Measure(new Size(double.MaxValue,double.MaxValue));
            textblockOfOff.Measure(new Size(double.MaxValue, double.MaxValue));

            double width = 0;
            width = textblockOfOn.DesiredSize.Width + textblockOfOn.Margin.Left + textblockOfOn.Margin.Right;

            var offWidth = textblockOfOff.DesiredSize.Width + textblockOfOff.Margin.Left + textblockOfOff.Margin.Right;
            // The wider label decides both halves: On 30 plus margins 4 and Off 26 plus margins 4
            // give 34, doubled to 68, then raised to MinWidth if that is larger.
            if(width <offWidth)
            {
                width = offWidth;
            }
            //for On and Off
            width *= 2;

            if (width < switcher.MinWidth)
            {
                return switcher.MinWidth;
            }
            else
            {
                return width;
            }
        }

        /// <summary>
        /// Returns the resource key behind a locally set value of dp, or an empty string when there
        /// is no local value, the converter cannot produce a MarkupExtension, or the value is not a
        /// resource reference expression.
        /// </summary>
        static string GetResourceKey(DependencyObject obj, DependencyProperty dp)
        {
            object localValue = GetLocalValue(obj, dp);

            if (localValue == null)
            {
                return string.Empty;
            }

            if (!resourceKeyTypeConverter.CanConvertTo(typeof(MarkupExtension)))
            {
                return string.Empty;
            }

            // The expression is recognized by its full type name rather than by its type.
            if (localValue.GetType().FullName != "System.Windows.ResourceReferenceExpression")
            {
                return string.Empty;
            }

            object converted = resourceKeyTypeConverter.ConvertTo(localValue, typeof(MarkupExtension));

            // Either extension kind yields its ResourceKey; a key that is not a string comes back
            // as null.
            if (converted is DynamicResourceExtension)
            {
                return (converted as DynamicResourceExtension).ResourceKey as string;
            }

            if (converted is StaticResourceExtension)
            {
                return (converted as StaticResourceExtension).ResourceKey as string;
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks the local-value enumerator, so only values set directly on the object count, not
        /// style, inherited or default values; returns null when dp has no local value.
        /// </summary>
        static object GetLocalValue(DependencyObject d, DependencyProperty dp)
        {
            LocalValueEnumerator valueEnumerator = d.GetLocalValueEnumerator();

            while (valueEnumerator.MoveNext())
            {
                if (valueEnumerator.Current.Property == dp)
                {
                    return valueEnumerator.Current.Value;
                }
            }

            return null;
        }
    }
}
