/*
 * Turns a string into a relative or absolute Uri, and returns null instead of throwing when the
 * input is null, blank, whitespace-only or cannot be parsed.
 */
using System;

namespace Ixtelin.GameStore.Helpers
{
    public static class UriHelper
    {
        public static Uri CreateUri(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            Uri targetUri = null;
            try
            {
                targetUri = new Uri(url, UriKind.RelativeOrAbsolute);
            }
            catch
            {
                return null;
            }
            return targetUri;
        }
    }
}
