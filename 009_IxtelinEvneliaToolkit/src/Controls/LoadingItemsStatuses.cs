/*
 * Enumerates item loading states, including first-load failure, no items, loading more, and idle.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.Toolkit.Helper;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public enum LoadingItemsStatuses
    {
        LoadingFromStart,
        FailedFromStart,
        NoItems,
        LoadingMore,
        Idle,
    }
}
