/*
 * A TextBlock that, once loaded and only when trimming is enabled, shows the full text as a
 * tooltip if the text is wider than the space it was given, and clears the tooltip otherwise. The
 * check runs only on Loaded, not on later resizes or text changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class TextBlockEx : TextBlock
    {
        public TextBlockEx()
        {
            Loaded += TextBlockEx_Loaded;
        }

        void TextBlockEx_Loaded(object sender, RoutedEventArgs e)
        {
            if (TextTrimming != TextTrimming.None)
            {
                if (IsTextTrimmed())
                {
                    ToolTip = Text;
                }
                else
                {
                    ToolTip = null;
                }
            }
        }

        FormattedText formmatedText;

        Typeface typeface;

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Measures the text without a width limit, in the control's font and the current thread
        /// culture, and reports whether that width exceeds ActualWidth.
        /// </summary>
        private bool IsTextTrimmed()
        {
            typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);

            formmatedText = new FormattedText(Text,
                System.Threading.Thread.CurrentThread.CurrentCulture,
                FlowDirection,
                typeface,
                FontSize,
                Foreground);

            return formmatedText.Width > ActualWidth;
        }        
    }
}
