/*
 * Contract for a source that loads items in batches. It reports whether more items exist and its
 * loading status, and asynchronously loads a requested count, cancellable by token, returning a
 * result with a Count.
 */
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public interface IIncrementalLoadingSource
    {
        bool HasMoreItems { get; }

        IncrementalLoadingStatuses Status { get; }

        Task<LoadMoreResult> LoadMoreItemsAsync(System.Threading.CancellationToken c, int count);
    }
    public enum IncrementalLoadingStatuses
    {
        Initializing,
        Idle,
        LoadingFromStart,
        LoadingMore
    }
    public struct LoadMoreResult
    {
        public int Count;
    }
}
