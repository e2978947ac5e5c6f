/*
 * Contract for an incremental loader that exposes a threshold and fetch size and accepts notice of
 * whether more items are needed.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.Services.Core;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public interface IIncrementalLoadingCaller
    {
        int LoadingThreshold { get; set; }

        int FetchSize { get; set; }

        void NotifyLoadMoreItems(bool needMoreItems);
    }
}
