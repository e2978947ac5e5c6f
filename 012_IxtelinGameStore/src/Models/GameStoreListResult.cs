using System.Collections.Generic;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// One page of a list and the count of the whole list.
    /// </summary>
    public class GameStoreListResult<T>
    {
        public int Total { get; set; }

        public IEnumerable<T> Items { get; set; }
    }
}
