/*
 * Shows text in a flowing document run that is either a literal string or a resource format string
 * filled from ten positional parameters, with a letter case applied last. A shared TextManager
 * instance raises Refresh, and every TextRun subscribes to it in its constructor through a weak
 * event, so one RaiseRefresh call makes all live runs re-read their bound values and rebuild.
 * Every property change funnels into RefreshText, which does nothing until the run is loaded; the
 * Loaded handler then performs the first build. A non-empty OrignalText wins over TextKey.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Ixtelin.Evnelia.Services;
using System.Windows.Threading;

namespace Ixtelin.Evnelia.Toolkit.Controls 
{
    /// <summary>
    /// Process-wide hub for the language-change signal; in this code it is only reached through
    /// Default, which is created once when the type is first used.
    /// </summary>
    public class TextManager
    {
        private static readonly TextManager _default = new TextManager();

        public static TextManager Default
        {
            get { return TextManager._default; }
        }

        /// <summary>
        /// Raised by RaiseRefresh; subscribers added through AddRefreshHandler receive it through
        /// WeakEventManager, which attaches to this event by its name.
        /// </summary>
        public event EventHandler Refresh;

        public void RaiseRefresh()
        {
            // Reading the delegate into a local once means the null check and the call see the
            // same handler list, even if a handler is removed in between.
            var ev = Refresh;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        /// <summary>
        /// The weak manager does not keep the subscriber alive, so a run or span can be collected
        /// without calling RemoveRefreshHandler; the name passed must stay equal to the Refresh
        /// event's name.
        /// </summary>
        public void AddRefreshHandler(EventHandler<EventArgs> handler)
        {
            WeakEventManager<TextManager, EventArgs>.AddHandler(this, nameof(Refresh), handler);          
        }

        /// <summary>
        /// Removes nothing unless given a delegate for the same method and target that was added.
        /// </summary>
        public void RemoveRefreshHandler(EventHandler<EventArgs> handler)
        {
            WeakEventManager<TextManager, EventArgs>.RemoveHandler(this, nameof(Refresh), handler);
        }
    }

    /// <summary>
    /// represent a run of text. The text is either the OrignalText, or the resource text
    /// found by TextKey whose format parameters are filled from TextParameter0..TextParameter9.
    /// The TextCase is applied to the resulting text.
    /// </summary>
    public class TextRun : System.Windows.Documents.Run, ITextCase
    {
        /// <summary>
        /// The key passed to GetFormatText; it only matters while OrignalText is null or empty, and
        /// changing it rebuilds the text.
        /// </summary>
        public static readonly DependencyProperty TextKeyProperty = DependencyProperty.Register(nameof(TextKey), typeof(string), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextKeyChanged)));

        public string TextKey
        {
            get { return GetValue(TextKeyProperty) as string; }
            set { SetValue(TextKeyProperty, value); }
        }

        /// <summary>
        /// The callback is registered with owner type TextRun, so dObj is a TextRun or a subclass
        /// and the cast holds; the static callback hands off to a virtual instance hook that
        /// subclasses can override.
        /// </summary>
        private static void TextKeyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextKeyChanged(e.OldValue as string, e.NewValue as string);
        }

        protected virtual void OnTextKeyChanged(string oldValue, string newValue)
        {
            RefreshText();
        }

        /// <summary>
        /// Parameters 0 to 9 share one pattern: default null, and any change rebuilds the text.
        /// Their registered names are string literals that must match the CLR property names for
        /// XAML and bindings to resolve, so renaming a property means editing its literal too.
        /// </summary>
        public static readonly DependencyProperty TextParameter0Property = DependencyProperty.Register("TextParameter0", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter0Changed)));

        public object TextParameter0
        {
            get { return this.GetValue(TextParameter0Property); }
            set { this.SetValue(TextParameter0Property, value); }
        }

        private static void TextParameter0Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter0Changed(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// An override that skips the base call stops changes to this parameter from reaching the
        /// displayed text.
        /// </summary>
        protected virtual void OnTextParameter0Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter1Property = DependencyProperty.Register("TextParameter1", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter1Changed)));

        public object TextParameter1
        {
            get { return this.GetValue(TextParameter1Property); }
            set { this.SetValue(TextParameter1Property, value); }
        }

        private static void TextParameter1Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter1Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter1Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter2Property = DependencyProperty.Register("TextParameter2", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter2Changed)));

        public object TextParameter2
        {
            get { return this.GetValue(TextParameter2Property); }
            set { this.SetValue(TextParameter2Property, value); }
        }

        private static void TextParameter2Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter2Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter2Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter3Property = DependencyProperty.Register("TextParameter3", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter3Changed)));

        public object TextParameter3
        {
            get { return this.GetValue(TextParameter3Property); }
            set { this.SetValue(TextParameter3Property, value); }
        }

        private static void TextParameter3Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter3Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter3Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter4Property = DependencyProperty.Register("TextParameter4", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter4Changed)));

        public object TextParameter4
        {
            get { return this.GetValue(TextParameter4Property); }
            set { this.SetValue(TextParameter4Property, value); }
        }

        private static void TextParameter4Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter4Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter4Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter5Property = DependencyProperty.Register("TextParameter5", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter5Changed)));

        public object TextParameter5
        {
            get { return this.GetValue(TextParameter5Property); }
            set { this.SetValue(TextParameter5Property, value); }
        }

        private static void TextParameter5Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter5Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter5Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter6Property = DependencyProperty.Register("TextParameter6", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter6Changed)));

        public object TextParameter6
        {
            get { return this.GetValue(TextParameter6Property); }
            set { this.SetValue(TextParameter6Property, value); }
        }

        private static void TextParameter6Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter6Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter6Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter7Property = DependencyProperty.Register("TextParameter7", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter7Changed)));

        public object TextParameter7
        {
            get { return this.GetValue(TextParameter7Property); }
            set { this.SetValue(TextParameter7Property, value); }
        }

        private static void TextParameter7Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter7Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter7Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        public static readonly DependencyProperty TextParameter8Property = DependencyProperty.Register("TextParameter8", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter8Changed)));

        public object TextParameter8
        {
            get { return this.GetValue(TextParameter8Property); }
            set { this.SetValue(TextParameter8Property, value); }
        }

        private static void TextParameter8Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter8Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter8Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        /// <summary>
        /// Slot 9 is the last one; placeholders with an index of 10 or more have no property and go
        /// through the out-of-range branch in RefreshTextByTextKey.
        /// </summary>
        public static readonly DependencyProperty TextParameter9Property = DependencyProperty.Register("TextParameter9", typeof(object), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(TextParameter9Changed)));

        public object TextParameter9
        {
            get { return this.GetValue(TextParameter9Property); }
            set { this.SetValue(TextParameter9Property, value); }
        }

        private static void TextParameter9Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnTextParameter9Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter9Changed(object oldValue, object newValue)
        {
            RefreshText();
        }

        /// <summary>
        /// Literal text shown as is, changed only by the letter case; a non-empty value takes
        /// precedence over TextKey, while null or empty falls back to the key.
        /// </summary>
        public static readonly DependencyProperty OrignalTextProperty = DependencyProperty.Register(nameof(OrignalText), typeof(string), typeof(TextRun),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OrignalTextChanged)));

        public string OrignalText
        {
            get { return this.GetValue(OrignalTextProperty) as string; }
            set { this.SetValue(OrignalTextProperty, value); }
        }

        private static void OrignalTextChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((TextRun)((object)dObj)).OnOrignalTextChanged(e.OldValue as string, e.NewValue as string);
        }

        protected virtual void OnOrignalTextChanged(string oldValue, string newValue)
        {
            RefreshText();
        }

        /// <summary>
        /// The value lives in the dependency property reached through Label.TextCaseProperty, so
        /// TextRun uses the same property identity as Label.
        /// </summary>
        public TextCases TextCase
        {
            get { return (TextCases)this.GetValue(Label.TextCaseProperty); }
            set { this.SetValue(Label.TextCaseProperty, value); }
        }

        /// <summary>
        /// Neither value is used directly; RefreshText reads TextCase again from the property.
        /// </summary>
        public virtual void OnTextCaseChanged(TextCases oldValue, TextCases newValue)
        {
            RefreshText();
        }

        /// <summary>
        /// Both subscriptions are made in the constructor, so runs created in code, such as the
        /// ones TextSpan builds, also get the first build on load and later language refreshes.
        /// </summary>
        public TextRun() 
        {
            this.Loaded += OnTextRunLoaded;
            TextManager.Default.AddRefreshHandler(OnLanguageChanged);
        }

        /// <summary>
        /// True only while OnLanguageChanged re-reads bindings; RefreshText returns at once while
        /// it is set.
        /// </summary>
        private bool _disableRefreshInlines;
        private void OnLanguageChanged(object sender, EventArgs msg)
        {
            try
            {
                // Each UpdateTarget below can change a property whose callback calls RefreshText.
                // With the flag set, those calls return early, so the text is built once after all
                // eleven values are current rather than up to eleven times from a half-updated
                // set.
                _disableRefreshInlines = true;
                // TextKey and TextCase are not in the list; the key is looked up again through
                // GetFormatText in the final RefreshText, and the case is read fresh there.
                var dps = new DependencyProperty[]
                {
                    OrignalTextProperty, TextParameter0Property, TextParameter1Property, TextParameter2Property, 
                    TextParameter3Property, TextParameter4Property, TextParameter5Property, TextParameter6Property,
                    TextParameter7Property, TextParameter8Property, TextParameter9Property
                };

                foreach (var dp in dps)
                {
                    // A property that was set directly rather than bound has no expression and
                    // keeps its value; for a bound property, UpdateTarget pulls the value from its
                    // source again.
                    var bindingExpr = System.Windows.Data.BindingOperations.GetBindingExpression(this, dp);
                    if (bindingExpr != null) bindingExpr.UpdateTarget();
                }
            }
            finally
            {
                // Cleared in finally, so an exception from UpdateTarget cannot leave the run
                // ignoring every later refresh.
                _disableRefreshInlines = false;
            }

            // Reached only when all updates succeeded, because an exception leaves the method
            // before this point.
            RefreshText();
        }

        private void OnTextRunLoaded(object sender, RoutedEventArgs e)
        {
            // Property changes that arrived before loading were skipped by the IsLoaded check, so
            // this is the first build, using the values set by then.
            RefreshText();
        }

        /// <summary>
        /// Virtual so a subclass can supply format text from elsewhere; a null or empty result
        /// makes the run show an empty string.
        /// </summary>
        protected virtual string GetFormatText(string textKey)
        {
            return UtilityHelper.GetStringResources(textKey);
        }

        private void RefreshText()
        {
            if (_disableRefreshInlines) return;
            // Before Loaded nothing is built; OnTextRunLoaded covers the changes that were
            // skipped.
            if (!this.IsLoaded) return;

            // With OrignalText "Play", the key is ignored entirely; an empty string counts as
            // unset, and the key path runs instead.
            if (!string.IsNullOrEmpty(this.OrignalText))
            {
                RefreshTextByOrignalText();
                return;
            }
            RefreshTextByTextKey();
        }

        private void RefreshTextByOrignalText()
        {
            this.Text = (this.OrignalText  ?? string.Empty).ApplyTextCase(this.TextCase);
        }

        private void RefreshTextByTextKey()
        {
            string textKey = this.TextKey;
            var textCase = this.TextCase;
            // A missing, empty or whitespace-only key clears the text rather than leaving the
            // previous text in place.
            if (string.IsNullOrWhiteSpace(textKey))
            {
                this.Text = string.Empty;
                return;
            }

            string formatText = GetFormatText(textKey);
            if (string.IsNullOrEmpty(formatText))
            {
                this.Text = string.Empty;
                return;
            }
            // Slot i holds TextParameteri, so a placeholder's Index maps straight to its property;
            // the array length of 10 is the bound checked below.
            object[] parameters = new object[] { TextParameter0, TextParameter1, TextParameter2, TextParameter3, TextParameter4, TextParameter5, TextParameter6, TextParameter7, TextParameter8, TextParameter9 };

            // Traced on the pieces raw "Level ", parameter 0, raw " of ", parameter 1, with
            // TextParameter0 = 3 and TextParameter1 = "Ten": the loop appends "Level ", "3", " of
            // ", "Ten". Pieces of any other category add nothing.
            var formatPieces = formatText.ParseFormatString();
            var sb = new System.Text.StringBuilder();
            foreach(FormatPiece piece in formatPieces)
            {
                if (piece.Category == FormatPieceCategories.Text)
                {
                    sb.Append(piece.Text);
                    continue;
                }
                if (piece.Category == FormatPieceCategories.Parameter)
                {
                    // An index of 10 or more has no slot, and parameters[10] would be out of
                    // range, so this branch appends the piece's own text instead.
                    if (piece.Index >= parameters.Length)
                        sb.Append(piece.ToString());// only append the raw format text, don't throw exception
                    else
                    {
                        var p = parameters[piece.Index];
                        // With the pieces "Hi ", parameter 0, "!" and TextParameter0 null, the
                        // result is "Hi !".
                        if (p != null)
                        {
                            // Strings are appended unchanged; other values use ToString, so an int
                            // 3 becomes "3".
                            sb.Append(p is string ? p as string : p.ToString());
                        }
                        // don't append any text if parameter is null
                    }
                    continue;
                }
            }
            // The case applies to the whole assembled string, parameter values included, using the
            // case read at the start of this method.
            this.Text = sb.ToString().ApplyTextCase(textCase);
        }
    }
}
