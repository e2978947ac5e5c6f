/*
 * Gives a TextBox a Watermark attached property plus a ShowWatermark flag that is true while its
 * text is null or empty. Setting Watermark evaluates the flag and subscribes to TextChanged and
 * Unloaded, and each text change then refreshes the flag. On unload the handlers are dropped, and
 * a one-shot Loaded handler subscribes again and re-evaluates when the box is loaded again.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.Toolkit.Attaches
{
    public sealed class TextBoxHelper
    {
        #region Watermark

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxHelper), new UIPropertyMetadata(null, WatermrakChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static string GetWatermark(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }

        private static void WatermrakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing before subscribing keeps one handler of each kind even when Watermark
            // changes repeatedly; removal matches by static method, so a new delegate instance
            // still removes the old one.
            TextBox textBox = d as TextBox;
            CheckShowWatermark(textBox);
            UnsubscribeEvents(textBox);
            SubscribeEvents(textBox);
        }

        #endregion Watermark

        #region Show_Hide Watermark

        public static readonly DependencyProperty ShowWatermarkProperty =
            DependencyProperty.RegisterAttached("ShowWatermark", typeof(bool), typeof(TextBoxHelper), new PropertyMetadata(true));

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetShowWatermark(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowWatermarkProperty);
        }

        public static void SetShowWatermark(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowWatermarkProperty, value);
        }

        #endregion Show_Hide Watermark

        #region Events

        private static void SubscribeEvents(TextBox textBox)
        {
            textBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            textBox.Unloaded += new RoutedEventHandler(textBox_Unloaded);
        }

        private static void textBox_Unloaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.Source as TextBox;
            UnsubscribeEvents(textBox);
            // Removed first so repeated unloads leave a single Loaded handler.
            textBox.Loaded -= new RoutedEventHandler(textBox_Loaded);
            textBox.Loaded += new RoutedEventHandler(textBox_Loaded);
        }

        private static void textBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Detaches itself so it runs once per reload.
            textBox.Loaded -= new RoutedEventHandler(textBox_Loaded);
            UnsubscribeEvents(textBox);
            SubscribeEvents(textBox);
            // Re-evaluated because the text may have changed while the handlers were detached.
            CheckShowWatermark(textBox);
        }

        private static void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckShowWatermark(sender as TextBox);
        }

        private static void UnsubscribeEvents(TextBox textBox)
        {
            textBox.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
            textBox.Unloaded -= new RoutedEventHandler(textBox_Unloaded);
        }

        #endregion Events

        #region Method

        private static void CheckShowWatermark(TextBox textBox)
        {
            // Stored as a local value on the box: text "" or null gives true, "a" gives false.
            textBox.SetValue(ShowWatermarkProperty, string.IsNullOrEmpty(textBox.Text));
        }

        #endregion Method
    }
}
