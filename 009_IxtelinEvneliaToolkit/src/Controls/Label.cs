/*
 * A TextBlock that builds its Inlines either from OrignalText or from a format string looked up by
 * TextKey, with up to ten parameters put in for its numbered placeholders. Every change to
 * OrignalText, TextKey, a parameter or the inherited TextCase, as well as Loaded and the language
 * refresh from TextManager.Default, leads into RefreshInlines, which does nothing until the
 * control is loaded or while IsEnableTextCaculate is false. On a language refresh each binding on
 * the text and parameter properties is read again with rebuilding held off, then the Inlines are
 * rebuilt once. A tooltip opens only when trimming actually cuts the text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class Label : TextBlock, ITextCase
    {
        /// <summary>
        /// Loaded is needed because RefreshInlines does nothing before IsLoaded, so values set
        /// earlier are rendered when the control appears.
        /// </summary>
        public Label()
        {
            Loaded += OnLabelLoaded;
            // Registers this label with the shared TextManager so that a language change reloads
            // its bound values and its text.
            TextManager.Default.AddRefreshHandler(OnLanguageChanged);
        }

        /// <summary>
        /// When non-empty this wins over TextKey, and the whole text becomes one TextRun with no
        /// parameter substitution.
        /// </summary>
        public static readonly DependencyProperty OrignalTextProperty = DependencyProperty.Register(
            "OrignalText",
            typeof(string),
            typeof(Label),
            new PropertyMetadata(null, OrignalTextChanged));
        
        public string OrignalText
        {
            get { return (string)GetValue(OrignalTextProperty); }
            set { SetValue(OrignalTextProperty, value); }
        }
        
        private static void OrignalTextChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnOrignalTextChanged(e.OldValue as string, e.NewValue as string);
        }
        
        /// <summary>
        /// Any change rebuilds the Inlines, subject to the guards in RefreshInlines.
        /// </summary>
        protected virtual void OnOrignalTextChanged(string oldValue, string newValue)
        {
            RefreshInlines();
        }
        /// <summary>
        /// Gets or sets the TextKeyProperty
        /// </summary>
        public static readonly DependencyProperty TextKeyProperty = DependencyProperty.Register(
            "TextKey",
            typeof(string),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextKeyChanged));

        
        /// <summary>
        /// Resource key whose string, looked up through GetFormatText, is parsed as a format with
        /// {0} to {9} placeholders; it is used only while OrignalText is null or empty.
        /// </summary>
        public string TextKey
        {
            get { return GetValue(TextKeyProperty) as string; }
            set { SetValue(TextKeyProperty, value); }
        }

        
        private static void TextKeyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextKeyChanged(e.OldValue as string, e.NewValue as string);
        }

        
        /// <summary>
        /// Virtual so a subclass can react to a key change; the base version rebuilds the Inlines.
        /// </summary>
        protected virtual void OnTextKeyChanged(string oldValue, string newValue)
        {
            RefreshInlines();
        }



        #region TextParameter0~9

        /// <summary>
        /// TextParameter0 to TextParameter9 fill placeholders {0} to {9} of the TextKey format;
        /// each change rebuilds the Inlines.
        /// </summary>
        public static readonly DependencyProperty TextParameter0Property = DependencyProperty.Register(
            "TextParameter0",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter0Changed));
        
        /// <summary>
        /// May hold an Inline, which is inserted as it is, a string, or any other object, which is
        /// shown through its ToString.
        /// </summary>
        public object TextParameter0
        {
            get
            {
                return GetValue(TextParameter0Property);
            }
            set
            {
                SetValue(TextParameter0Property, value);
            }
        }

        private static void TextParameter0Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter0Changed(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Each parameter has its own virtual hook so a subclass can react to one slot only; the
        /// base rebuilds everything.
        /// </summary>
        protected virtual void OnTextParameter0Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter1Property = DependencyProperty.Register(
            "TextParameter1",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter1Changed));
        
        public object TextParameter1
        {
            get
            {
                return GetValue(TextParameter1Property);
            }
            set
            {
                SetValue(TextParameter1Property, value);
            }
        }

        private static void TextParameter1Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter1Changed(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Same as slot 0 but for the {1} placeholder.
        /// </summary>
        protected virtual void OnTextParameter1Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter2Property = DependencyProperty.Register(
            "TextParameter2",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter2Changed));
        
        public object TextParameter2
        {
            get
            {
                return GetValue(TextParameter2Property);
            }
            set
            {
                SetValue(TextParameter2Property, value);
            }
        }

        private static void TextParameter2Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter2Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter2Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter3Property = DependencyProperty.Register(
            "TextParameter3",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter3Changed));
        
        public object TextParameter3
        {
            get
            {
                return GetValue(TextParameter3Property);
            }
            set
            {
                SetValue(TextParameter3Property, value);
            }
        }

        private static void TextParameter3Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter3Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter3Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter4Property = DependencyProperty.Register(
            "TextParameter4",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter4Changed));
        
        public object TextParameter4
        {
            get
            {
                return GetValue(TextParameter4Property);
            }
            set
            {
                SetValue(TextParameter4Property, value);
            }
        }

        private static void TextParameter4Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter4Changed(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Same pattern for the {4} placeholder.
        /// </summary>
        protected virtual void OnTextParameter4Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter5Property = DependencyProperty.Register(
            "TextParameter5",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter5Changed));
        
        public object TextParameter5
        {
            get
            {
                return GetValue(TextParameter5Property);
            }
            set
            {
                SetValue(TextParameter5Property, value);
            }
        }

        private static void TextParameter5Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter5Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter5Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter6Property = DependencyProperty.Register(
            "TextParameter6",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter6Changed));
        
        public object TextParameter6
        {
            get
            {
                return GetValue(TextParameter6Property);
            }
            set
            {
                SetValue(TextParameter6Property, value);
            }
        }

        private static void TextParameter6Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter6Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter6Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter7Property = DependencyProperty.Register(
            "TextParameter7",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter7Changed));
        
        public object TextParameter7
        {
            get
            {
                return GetValue(TextParameter7Property);
            }
            set
            {
                SetValue(TextParameter7Property, value);
            }
        }

        private static void TextParameter7Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter7Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter7Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter8Property = DependencyProperty.Register(
            "TextParameter8",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter8Changed));
        
        public object TextParameter8
        {
            get
            {
                return GetValue(TextParameter8Property);
            }
            set
            {
                SetValue(TextParameter8Property, value);
            }
        }

        private static void TextParameter8Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter8Changed(e.OldValue, e.NewValue);
        }

        protected virtual void OnTextParameter8Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }

        //----------------------------------------------------//

        public static readonly DependencyProperty TextParameter9Property = DependencyProperty.Register(
            "TextParameter9",
            typeof(object),
            typeof(Label),
            new FrameworkPropertyMetadata(null, TextParameter9Changed));
        
        public object TextParameter9
        {
            get
            {
                return GetValue(TextParameter9Property);
            }
            set
            {
                SetValue(TextParameter9Property, value);
            }
        }

        private static void TextParameter9Changed(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            ((Label)dObj).OnTextParameter9Changed(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Highest slot; a placeholder index of 10 or more has no parameter and is shown literally.
        /// </summary>
        protected virtual void OnTextParameter9Changed(object oldValue, object newValue)
        {
            RefreshInlines();
        }
        #endregion
        /// <summary>
        /// Gets or sets the IsEnableTextCaculateProperty
        /// </summary>
        public static readonly DependencyProperty IsEnableTextCaculateProperty =
            DependencyProperty.Register("IsEnableTextCaculate", typeof(bool), typeof(Label), new PropertyMetadata(true));

        
        /// <summary>
        /// When false, RefreshInlines returns at once and the current Inlines stay as they are; the
        /// default is true.
        /// </summary>
        public bool IsEnableTextCaculate
        {
            get { return (bool)GetValue(IsEnableTextCaculateProperty); }
            set { SetValue(IsEnableTextCaculateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the TextCase
        /// </summary>
        public static readonly DependencyProperty TextCaseProperty =
            DependencyProperty.RegisterAttached(
            "TextCase",
            typeof(TextCases),
            typeof(Label),
            new FrameworkPropertyMetadata(TextCases.Orginal,
                FrameworkPropertyMetadataOptions.Inherits,
                TextCaseChanged)
            );
        
        
        /// <summary>
        /// Attached-property getter, so TextCase can be set on any element and inherited by labels
        /// beneath it.
        /// </summary>
        public static TextCases GetTextCase(DependencyObject dObj)
        {
            return (TextCases)dObj.GetValue(TextCaseProperty);
        }

        public static void SetTextCase(DependencyObject dObj, TextCases value)
        {
            dObj.SetValue(TextCaseProperty, value);
        }

        /// <summary>
        /// Instance wrapper over the same attached property; a locally set value overrides the
        /// inherited one.
        /// </summary>
        public TextCases TextCase
        {
            get { return (TextCases)GetValue(TextCaseProperty); }
            set { SetValue(TextCaseProperty, value); }
        }

        
        /// <summary>
        /// Because the property inherits, the callback can fire on any element in the tree, so only
        /// those implementing ITextCase are told about the change.
        /// </summary>
        private static void TextCaseChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            if (dObj is ITextCase)
                ((ITextCase)dObj).OnTextCaseChanged((TextCases)e.OldValue, (TextCases)e.NewValue);
        }

        
        /// <summary>
        /// Public because it comes from ITextCase; the base version rebuilds the Inlines.
        /// </summary>
        public virtual void OnTextCaseChanged(TextCases oldValue, TextCases newValue)
        {
            RefreshInlines();
        }



        /// <summary>
        /// With trimming on, the label is measured with unlimited space to get its full width; if
        /// the real width is at least that, nothing was cut and the tooltip is suppressed, e.g.
        /// desired 120 and actual 150 mark the event handled.
        /// </summary>
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            if (TextTrimming != TextTrimming.None)
            {
                var size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                Measure(size);
                var desiredWidth = DesiredSize.Width;
                if (ActualWidth >= desiredWidth)
                    e.Handled = true;
            }
            // The base call still runs, so handlers can see that Handled was set.
            base.OnToolTipOpening(e);
        }

        /// <summary>
        /// Runs on a language refresh: the bindings are updated first, so the values may change,
        /// and the Inlines are rebuilt once at the end.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification="Assert")]
        private void OnLanguageChanged(object sender, EventArgs msg)
        {
            try
            {
                // Each UpdateTarget below would otherwise trigger its own rebuild through the
                // change callbacks; the flag makes them return early.
                _disableRefreshInlines = true;
                // TextKey is not in this list, so a binding on it is not updated here; its current
                // key is looked up again in the final rebuild.
                var properties = new[] {
                    OrignalTextProperty,
                    TextParameter0Property,TextParameter1Property,TextParameter2Property,TextParameter3Property,TextParameter4Property,
                    TextParameter5Property,TextParameter6Property,TextParameter7Property,TextParameter8Property,TextParameter9Property
                };
                foreach (var property in properties)
                {
                    // Properties set directly and not bound have no expression and are skipped.
                    var bexp = BindingOperations.GetBindingExpression(this, property);
                    if (bexp != null)
                        bexp.UpdateTarget();
                }
            }
            finally
            {
                // Cleared in finally so that a throwing UpdateTarget does not leave the label
                // unable to refresh for good.
                _disableRefreshInlines = false;
            }
            // A single rebuild with all parameters already up to date.
            RefreshInlines();
        }

        private void OnLabelLoaded(object sender, RoutedEventArgs e)
        {
            RefreshInlines();
        }

        /// <summary>
        /// Virtual so a subclass can replace where format strings come from; the base uses the
        /// string resources helper.
        /// </summary>
        protected virtual string GetFormatText(string textKey)
        { 
            return Ixtelin.Evnelia.Services.UtilityHelper.GetStringResources(textKey);
        }
        
        /// <summary>
        /// Central rebuild; every trigger comes through here, and all three guards must pass before
        /// the Inlines are touched.
        /// </summary>
        private void RefreshInlines()
        {
            if (_disableRefreshInlines)
                return;

            if (!IsEnableTextCaculate)
                return;

            // Changes before loading are not lost: OnLabelLoaded calls this again once the label
            // is loaded.
            if (!this.IsLoaded)
                return;

            // OrignalText wins when it is non-empty; otherwise the TextKey path runs, even if
            // OrignalText was just cleared.
            if (!string.IsNullOrEmpty(OrignalText))
            {
                RefreshByOrignalText();
            }
            else
            {
                RefreshByTextKey();
            }
        }

        private void RefreshByOrignalText()
        {
            // Replaces all existing Inlines, including any Text set directly on the TextBlock.
            Inlines.Clear();
            var runofCaculate = new TextRun();
            runofCaculate.OrignalText = OrignalText;
            Inlines.Add(runofCaculate);
        }

        /// <summary>
        /// Rebuilds from the resource format, turning each parsed piece into one inline.
        /// </summary>
        private void RefreshByTextKey()
        {
            
            var key = TextKey;
            // Cleared before the checks, so an empty key or a missing format leaves the label
            // showing nothing.
            Inlines.Clear();
            if (string.IsNullOrWhiteSpace(key))
                return;

            var format = this.GetFormatText(key);
            if (string.IsNullOrEmpty(format))
                return;

            // The array position is the placeholder number, so piece.Index 3 selects
            // TextParameter3.
            var parameters = new[] { TextParameter0, TextParameter1, TextParameter2, TextParameter3, TextParameter4, TextParameter5, TextParameter6, TextParameter7, TextParameter8, TextParameter9 };

            var pieces = TextHelper.ParseFormatString(format);
            foreach (var piece in pieces)
            {
                if (piece.Category == FormatPieceCategories.Text)
                {
                    var runofPiece = new TextRun();
                    runofPiece.OrignalText = piece.Text;
                    Inlines.Add(runofPiece);
                }
                else if (piece.Category == FormatPieceCategories.Parameter)
                {
                    // A placeholder without a matching slot is kept as text, e.g. a piece with
                    // Index 12 shows "{12}" via FormatPiece.ToString.
                    if (piece.Index >= parameters.Length)
                    {
                        var runofParameters = new TextRun();
                        runofParameters.OrignalText = piece.ToString();
                        Inlines.Add(runofParameters);
                    }
                    else
                    {
                        var parameter = parameters[piece.Index];
                        // A null parameter renders nothing, so its placeholder simply disappears.
                        if (parameter != null)
                        {
                            var parameterString = parameter as string;
                            // An Inline parameter is inserted as it is; a string or any other
                            // object is wrapped in a TextRun.
                            var parameterInline = parameter as Inline;
                            if (parameterInline == null)
                            {
                                parameterInline = new TextRun
                                {
                                    OrignalText = parameterString != null ? parameterString : parameter.ToString()
                                };
                            }
                            Inlines.Add(parameterInline);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Set only while OnLanguageChanged updates bindings; while true, RefreshInlines returns at
        /// once.
        /// </summary>
        private bool _disableRefreshInlines = false;
    }
}
