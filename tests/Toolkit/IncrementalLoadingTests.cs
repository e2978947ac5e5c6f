/*
 * Checks IncrementalLoadingSource and SpellingSuggestionSource through two small subclasses.
 * NumberPages serves the numbers 0 to 24 in pages, and NameSuggestions filters a fixed list of
 * names by prefix, ignoring case. Each subclass has an optional Gate, a TaskCompletionSource its
 * override awaits, so a test can act while a load is still open. The tests pin down the order of
 * status changes, the refusal of early or overlapping loads, what Reset does to a pending load,
 * and how suggestions are trimmed, cached per key and dropped when stale.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Toolkit.Controls;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Toolkit
{
    /// <summary>
    /// The paged sources behind the store and VR lists (ClickList fetches through them) and the VR search suggestions.
    /// </summary>
    public class IncrementalLoadingTests
    {
        /// <summary>
        /// Items equal their position, so both the items and the indexes of their Add events can be
        /// compared with 0..24.
        /// </summary>
        private class NumberPages : IncrementalLoadingSource<int>
        {
            public int Total = 25;
            public int Loaded;
            /// <summary>
            /// While set and not completed, every load waits here, which keeps it in flight.
            /// </summary>
            public TaskCompletionSource<bool> Gate;

            protected override async Task<IList<int>> LoadMoreItemsOverrideAsync(CancellationToken c, int count)
            {
                if (Gate != null)
                {
                    await Gate.Task;
                }
                // Math.Min cuts the last page short: with Loaded 20, count 10 and Total 25 it
                // takes Range(20, 5).
                var page = Enumerable.Range(Loaded, Math.Min(count, Total - Loaded)).ToList();
                Loaded += page.Count;
                return page;
            }

            protected override bool HasMoreItemsOverride()
            {
                return Loaded < Total;
            }
        }

        [Fact]
        public async Task PagesAreAppendedUntilTheSourceRunsOut()
        {
            var source = new NumberPages();
            var added = new List<int>();
            source.CollectionChanged += (s, e) =>
            {
                Assert.Equal(NotifyCollectionChangedAction.Add, e.Action);
                // added ends up equal to 0..24 only if every item comes in its own Add event at
                // the next index.
                added.Add(e.NewStartingIndex);
            };
            // The source starts out Initializing and refuses loads until ReadyToLoading.
            source.ReadyToLoading();

            var statuses = new List<IncrementalLoadingStatuses>();
            source.PropertyChanged += (s, e) => { if (e.PropertyName == "Status") statuses.Add(source.Status); };

            // Pages of 10, 10 and 5 (Loaded goes 10, 20, 25), after which HasMoreItemsOverride is
            // false.
            Assert.Equal(10, (await source.LoadMoreItemsAsync(CancellationToken.None, 10)).Count);
            Assert.Equal(10, (await source.LoadMoreItemsAsync(CancellationToken.None, 10)).Count);
            Assert.Equal(5, (await source.LoadMoreItemsAsync(CancellationToken.None, 10)).Count);

            Assert.Equal(Enumerable.Range(0, 25), source);
            Assert.Equal(Enumerable.Range(0, 25), added);
            Assert.False(source.HasMoreItems);
            // The first load reports LoadingFromStart, later ones LoadingMore, and each returns to
            // Idle.
            Assert.Equal("LoadingFromStart,Idle,LoadingMore,Idle,LoadingMore,Idle", string.Join(",", statuses));
        }

        [Fact]
        public async Task LoadingOutsideIdleIsRefusedAndAResetDropsTheLoadInFlight()
        {
            var source = new NumberPages();
            // A new source is Initializing until the view model makes it ready.
            Assert.IsType<InvalidOperationException>(Record.Exception(() => (object)source.LoadMoreItemsAsync(CancellationToken.None, 10)));

            source.ReadyToLoading();
            source.Gate = new TaskCompletionSource<bool>();
            // The gate holds this load open, so the next call comes while it is in flight and is
            // refused.
            var load = source.LoadMoreItemsAsync(CancellationToken.None, 10);
            Assert.IsType<InvalidOperationException>(Record.Exception(() => (object)source.LoadMoreItemsAsync(CancellationToken.None, 10)));

            // Reset comes before the gate opens, so when the held load finishes it throws
            // IncrementalLoadingResetedException instead of adding its page.
            source.Reset();
            source.Gate.SetResult(true);
            await Assert.ThrowsAsync<IncrementalLoadingResetedException>(() => load);

            // The stale page is not shown, and the source stays Initializing (ClickList waits for ReadyToLoading).
            Assert.Empty(source);
            Assert.Equal(IncrementalLoadingStatuses.Initializing, source.Status);
            Assert.IsType<IncrementalLoadingResetedException>(source.Exception);
        }

        private class NameSuggestions : SpellingSuggestionSource<string>
        {
            public readonly string[] Names = { "Vive", "Vive Pro", "Rift", "Rift S", "Index" };
            public int Calls;
            public TaskCompletionSource<bool> Gate;

            protected override async Task<IList<string>> UpdateOverrideAsync(CancellationToken c, string key)
            {
                // Counts only calls that reach the override, so a key served from the cache leaves
                // it unchanged.
                Calls++;
                if (Gate != null)
                {
                    await Gate.Task;
                }
                return Names.Where(n => n.StartsWith(key, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        [Fact]
        public async Task SuggestionsFollowTheLatestKeyAndAreCachedPerKey()
        {
            var source = new NameSuggestions();
            var actions = new List<NotifyCollectionChangedAction>();
            source.CollectionChanged += (s, e) => actions.Add(e.Action);

            // " vi " and "rift " still match, so keys are trimmed before they reach the override.
            Assert.Equal(new[] { "Vive", "Vive Pro" }, await source.UpdateAsync(CancellationToken.None, " vi "));
            Assert.Equal(new[] { "Rift", "Rift S" }, await source.UpdateAsync(CancellationToken.None, "rift "));
            Assert.Equal(new[] { "Index" }, await source.UpdateAsync(CancellationToken.None, "in"));
            Assert.Equal(new[] { "Index" }, source);
            // Two rows became two others, then one was replaced and the other removed.
            Assert.Equal("Add,Replace,Replace,Remove", string.Join(",", actions));

            // Three calls so far. "VI" is not the same key as the earlier " vi ", so it makes call
            // 4. The repeat is served from the cache, and the count stays 4.
            await source.UpdateAsync(CancellationToken.None, "VI");
            Assert.Equal(4, source.Calls);
            await source.UpdateAsync(CancellationToken.None, "VI");
            Assert.Equal(4, source.Calls);

            // An answer that arrives after a newer key was asked for is dropped.
            source.Gate = new TaskCompletionSource<bool>();
            var stale = source.UpdateAsync(CancellationToken.None, "r");
            // The pause lets the "r" request reach the closed gate before the newer key is asked
            // for.
            await Task.Delay(20);
            // "in" was answered earlier, so it comes from the cache without waiting on the gate.
            await source.UpdateAsync(CancellationToken.None, "in");
            source.Gate.SetResult(true);
            // The stale request fails with some exception, and the list keeps the newer key's
            // answer.
            await Assert.ThrowsAnyAsync<Exception>(() => stale);
            Assert.Equal(new[] { "Index" }, source);
        }
    }
}
