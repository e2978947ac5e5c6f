/*
 * Contract for fetching suggestion objects for a key asynchronously, cancellable by token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public interface ISpellingSuggestionSource
    {
        Task<IList<object>> UpdateAsync(CancellationToken c, string key);
    }
}
