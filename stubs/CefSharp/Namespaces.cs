// Stand-in: CefSharp's CefSharp.Structs, CefSharp.Internals and CefSharp.Enums namespaces, which parts name in
// using lines but take nothing from; one internal type each makes the namespace exist.
namespace CefSharp.Structs
{
    internal class NamespaceMarker
    {
    }
}

namespace CefSharp.Internals
{
    internal class NamespaceMarker
    {
    }
}

namespace CefSharp.Enums
{
    internal class NamespaceMarker
    {
    }
}
