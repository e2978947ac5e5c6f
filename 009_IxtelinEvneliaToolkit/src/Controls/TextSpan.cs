/*
 * Builds a span's children from a resource format string, so a parameter can be a full inline
 * element such as a Bold or Hyperlink instead of only text. Every rebuild clears the children and
 * recreates them. Literal pieces and non-Inline parameters become new TextRun children, which fill
 * in their own text once loaded, while Inline parameters are inserted directly. Rebuilds are
 * triggered by property changes, by Loaded and by the shared TextManager refresh, and are skipped
 * until the span is loaded.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Ixtelin.Evnelia.Services;
using System.Windows.Threading;


namespace Ixtelin.Evnelia.Toolkit.Controls 
{
    /// <summary>
    /// A span built from the resource format text found by TextKey (e.g. "Hello {0} {1}").
    /// Each raw text piece becomes a TextRun, and each parameter piece becomes the
    /// parameter itself when it is an Inline, or a TextRun showing its text otherwise.
    /// </summary>
    public class TextSpan : System.Windows.Documents.Span, ITextCase
    {
        /// <summary>
        /// Changing the key discards all current children and rebuilds them.
        /// </summary>
        public static readonly DependencyProperty TextKeyProperty = DependencyProperty.Register(nameof(TextKey), typeof(string), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextKeyChanged)));

        public string TextKey
        {
            get { return GetValue(TextKeyProperty) as string; }
            set { SetValue(TextKeyProperty, value); }
        }

        /// <summary>
        /// The callback is registered with owner type TextSpan, so the cast holds for this type and
        /// its subclasses.
        /// </summary>
        private static void TextKeyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextKeyChanged(e.OldValue as string, e.NewValue as string);
        }

        protected virtual void OnTextKeyChanged(string oldValue, string newValue)
        {
            RefreshInlines();
        }

        /// <summary>
        /// Unlike in TextRun, a parameter here may be an Inline. Any change clears and recreates
        /// all children, not just the child for this parameter, and the literal name must match the
        /// property name.
        /// </summary>
        public static readonly DependencyProperty TextParameter0Property = DependencyProperty.Register("TextParameter0", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter0Changed)));

        public object TextParameter0
        {
            get { return this.GetValue(TextParameter0Property); }
            set { this.SetValue(TextParameter0Property, value); }
        }

        private static void TextParameter0Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter0Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter0Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter1Property = DependencyProperty.Register("TextParameter1", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter1Changed)));

        public object TextParameter1
        {
            get { return this.GetValue(TextParameter1Property); }
            set { this.SetValue(TextParameter1Property, value); }
        }

        private static void TextParameter1Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter1Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter1Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter2Property = DependencyProperty.Register("TextParameter2", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter2Changed)));

        public object TextParameter2
        {
            get { return this.GetValue(TextParameter2Property); }
            set { this.SetValue(TextParameter2Property, value); }
        }

        private static void TextParameter2Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter2Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter2Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter3Property = DependencyProperty.Register("TextParameter3", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter3Changed)));

        public object TextParameter3
        {
            get { return this.GetValue(TextParameter3Property); }
            set { this.SetValue(TextParameter3Property, value); }
        }

        private static void TextParameter3Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter3Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter3Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter4Property = DependencyProperty.Register("TextParameter4", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter4Changed)));

        public object TextParameter4
        {
            get { return this.GetValue(TextParameter4Property); }
            set { this.SetValue(TextParameter4Property, value); }
        }

        private static void TextParameter4Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter4Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter4Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter5Property = DependencyProperty.Register("TextParameter5", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter5Changed)));

        public object TextParameter5
        {
            get { return this.GetValue(TextParameter5Property); }
            set { this.SetValue(TextParameter5Property, value); }
        }

        private static void TextParameter5Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter5Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter5Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter6Property = DependencyProperty.Register("TextParameter6", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter6Changed)));

        public object TextParameter6
        {
            get { return this.GetValue(TextParameter6Property); }
            set { this.SetValue(TextParameter6Property, value); }
        }

        private static void TextParameter6Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter6Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter6Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter7Property = DependencyProperty.Register("TextParameter7", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter7Changed)));

        public object TextParameter7
        {
            get { return this.GetValue(TextParameter7Property); }
            set { this.SetValue(TextParameter7Property, value); }
        }

        private static void TextParameter7Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter7Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter7Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        public static readonly DependencyProperty TextParameter8Property = DependencyProperty.Register("TextParameter8", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter8Changed)));

        public object TextParameter8
        {
            get { return this.GetValue(TextParameter8Property); }
            set { this.SetValue(TextParameter8Property, value); }
        }

        private static void TextParameter8Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter8Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter8Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        /// <summary>
        /// This is the last slot; placeholders numbered 10 or higher become literal TextRun
        /// children in RefreshInlines.
        /// </summary>
        public static readonly DependencyProperty TextParameter9Property = DependencyProperty.Register("TextParameter9", typeof(object), typeof(TextSpan),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter9Changed)));

        public object TextParameter9
        {
            get { return this.GetValue(TextParameter9Property); }
            set { this.SetValue(TextParameter9Property, value); }
        }

        private static void TextParameter9Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextSpan)((object)dObj)).OnTextParameter9Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter9Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        /// <summary>
        /// This is the same shared property that TextRun.TextCase uses.
        /// </summary>
        public TextCases TextCase
        {
            get { return (TextCases)this.GetValue(Label.TextCaseProperty); }
            set { this.SetValue(Label.TextCaseProperty, value); }
        }

        /// <summary>
        /// Causes a full rebuild of the children.
        /// </summary>
        public virtual void OnTextCaseChanged(TextCases oldValue, TextCases newValue)
        {
            RefreshInlines();
        }

        /// <summary>
        /// Subscribing in the constructor covers spans created in code as well as in markup.
        /// </summary>
        public TextSpan() 
        {
            this.Loaded += OnTextSpanLoaded;
            TextManager.Default.AddRefreshHandler(OnLanguageChanged);
        }

        /// <summary>
        /// Unlike TextRun, this does not re-read bound parameter values; it looks up the format
        /// text again and rebuilds the children, and each child TextRun also receives the same
        /// refresh on its own.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs msg)
        {
            RefreshInlines();
        }

        private void OnTextSpanLoaded(object sender, RoutedEventArgs e)
        {
            // This is the first build; changes made before loading were ignored by the IsLoaded
            // check.
            RefreshInlines();
        }

        /// <summary>
        /// Virtual so subclasses can supply the format text; a null or empty result leaves the span
        /// with no children.
        /// </summary>
        protected virtual string GetFormatText(string textKey)
        {
            return UtilityHelper.GetStringResources(textKey);
        }

        private void RefreshInlines()
        {
            // Until the span is loaded, its current children are left untouched.
            if (!this.IsLoaded)
                return;

            string textKey = this.TextKey;
            var textCase = this.TextCase;

            // Clearing comes before the key checks, so an empty key or a missing resource leaves
            // the span empty rather than showing old content. It also detaches an Inline parameter
            // from this span, which lets the next rebuild add the same object again, since an
            // element can have only one parent.
            this.Inlines.Clear();
            if (string.IsNullOrWhiteSpace(textKey))
                return;

            string formatText = GetFormatText(textKey);
            if (string.IsNullOrEmpty(formatText))
                return;

            // This is the same ten-slot array as in TextRun: Index i picks TextParameteri.
            object[] parameters = new object[] { TextParameter0, TextParameter1, TextParameter2, TextParameter3, TextParameter4, TextParameter5, TextParameter6, TextParameter7, TextParameter8, TextParameter9 };

            var textParts = formatText.ParseFormatString();
            foreach (var part in textParts)
            {
                // Traced on the pieces raw "Hello ", parameter 0, raw " ", parameter 1, with
                // TextParameter0 a Bold element and TextParameter1 = 5: the children become
                // TextRun "Hello ", the Bold itself, TextRun " " and TextRun "5".
                if (part.Category == FormatPieceCategories.Text)
                {
                    // The new run is not loaded yet, so setting OrignalText does not build its
                    // Text; that happens on the run's own Loaded event after it joins this loaded
                    // span.
                    var run = new TextRun();
                    run.OrignalText = part.Text;
                    this.Inlines.Add(run);
                    continue;
                }
                if (part.Category == FormatPieceCategories.Parameter)
                {
                    if (part.Index >= parameters.Length)
                    {
                        // don't throw exception, consider it as raw text
                        var run = new TextRun();
                        run.OrignalText = part.ToString();
                        this.Inlines.Add(run);
                    }
                    else
                    {
                        var arg = parameters[part.Index];
                        // A null parameter adds no child, so "Hi {0}!" with TextParameter0 null
                        // yields only the runs "Hi " and "!".
                        if (arg != null)
                        {
                            // An Inline argument is inserted as it is and keeps its own formatting
                            // and behaviour; because it becomes a child of this span, the same
                            // instance cannot be a child of another span at the same time.
                            var r = arg as Inline;
                            // A placeholder repeated in the format text reuses the text of the
                            // Inline already added, since one element cannot be added twice.
                            if (r != null && r.Parent == this)
                                r = new TextRun() { OrignalText = new TextRange(r.ContentStart, r.ContentEnd).Text };
                            if (r == null)
                                r = new TextRun() { OrignalText = arg is string ? arg as string : arg.ToString() };
                            this.Inlines.Add(r);
                        }
                    }
                    continue;

                }
            }
        }
    }
}
