/*
 * Enumerates the load states of a web image: not loaded, loading, loaded, failed.
 */
using System.Windows;
using System.Windows.Threading;
using Ixtelin.Evnelia.Toolkit.HtmlConverter;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public enum WebImageStatuses
    {
        NotLoad,
        Loading,
        Loaded,
        LoadFailed,
    }
}
