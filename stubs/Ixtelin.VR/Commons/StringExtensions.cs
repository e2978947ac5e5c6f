// Stand-in for the maker's VR store client library (Ixtelin.VR): its Commons' string helper that escapes a value for a URL.
using System;

namespace Ixtelin.VR.Commons
{
    public static class StringExtensions
    {
        public static string UrlEncode(this string value)
        {
            return value == null ? null : Uri.EscapeDataString(value);
        }
    }
}
