/*
 * Shows suggestions for the typed text as its items. SpellingSuggestionSource is also set as
 * ItemsSource, and each item gets a SearchBoxItem container whose Click writes the item's text
 * into Text and closes the drop-down. Every change of Text runs OnTextChanged, which raises
 * TextChangedEvent, cancels the previous update, awaits the source's UpdateAsync for the new text
 * and then sets IsDropDownOpen. The field _updateCancellation marks the newest update, so results
 * and errors of older updates are dropped.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// A search text box that drops down the suggestions of its SpellingSuggestionSource for the text typed;
    /// clicking a suggestion (a SearchBoxItem) takes it as the text. Every text change raises TextChangedEvent.
    /// </summary>
    public class SearchBox : ItemsControl
    {
        /// <summary>
        /// Two-way by default, so a binding gets typed text back without naming a mode. The
        /// callback runs on each actual change, including the one a suggestion click makes.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(SearchBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((SearchBox)d).OnTextChanged()));

        /// <summary>
        /// The source doubles as ItemsSource through an as-cast. A source that isn't IEnumerable
        /// leaves ItemsSource null, so nothing is listed, though updates still run.
        /// </summary>
        public static readonly DependencyProperty SpellingSuggestionSourceProperty = DependencyProperty.Register(
            nameof(SpellingSuggestionSource), typeof(ISpellingSuggestionSource), typeof(SearchBox),
            new PropertyMetadata(null, (d, e) => ((SearchBox)d).ItemsSource = e.NewValue as IEnumerable));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(SearchBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Token source of the newest update. It is compared by reference after the await to tell
        /// whether that update is still current.
        /// </summary>
        private CancellationTokenSource _updateCancellation;

        static SearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        public event EventHandler TextChangedEvent;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ISpellingSuggestionSource SpellingSuggestionSource
        {
            get { return (ISpellingSuggestionSource)GetValue(SpellingSuggestionSourceProperty); }
            set { SetValue(SpellingSuggestionSourceProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SearchBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SearchBoxItem();
        }

        /// <summary>
        /// Each prepare adds one Click handler and each clear removes it, so a reused container
        /// never reports one click twice.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((SearchBoxItem)element).Click += SearchBoxItem_Click;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            ((SearchBoxItem)element).Click -= SearchBoxItem_Click;
            base.ClearContainerForItemOverride(element, item);
        }

        private void SearchBoxItem_Click(object sender, EventArgs e)
        {
            var item = ItemContainerGenerator.ItemFromContainer((SearchBoxItem)sender);
            // Setting Text starts a new suggestion update, whose result sets IsDropDownOpen again
            // after the false below.
            Text = item == null ? string.Empty : item.ToString();
            IsDropDownOpen = false;
        }

        private async void OnTextChanged()
        {
            TextChangedEvent?.Invoke(this, EventArgs.Empty);

            _updateCancellation?.Cancel();
            var source = SpellingSuggestionSource;
            if (source == null)
            {
                return;
            }

            // Stored before the await, so a change of Text during the wait cancels this source and
            // replaces the field.
            var cancellation = _updateCancellation = new CancellationTokenSource();
            try
            {
                var suggestions = await source.UpdateAsync(cancellation.Token, Text ?? string.Empty);
                // For example, the user types "ab" and then "abc". If the "ab" update finishes
                // last, the field already holds the "abc" source, so the "ab" result is ignored.
                if (cancellation == _updateCancellation)
                {
                    // Zero suggestions, or keyboard focus outside the box, closes the drop-down.
                    IsDropDownOpen = suggestions.Count > 0 && IsKeyboardFocusWithin;
                }
            }
            catch (Exception ex)
            {
                // A newer text replaced this update.
                if (cancellation == _updateCancellation)
                {
                    UtilityHelper.PrintLog(string.Format("[SearchBox] update suggestions failed: {0}", ex), null, true);
                }
            }
        }
    }
}
