using System.IO;
using System.Linq;

namespace Ixtelin.Evnelia.Toolkit.Helper
{
    public static class PathHelper
    {
        /// <summary>
        /// Joins the non-empty parts with one separator between each two, whichever separator (\ or /) the parts
        /// already end or start with: "C:\Saves\" and "game.sav" give "C:\Saves\game.sav".
        /// </summary>
        public static string Combine(string[] paths)
        {
            var parts = paths.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()).ToList();
            if (parts.Count == 0)
            {
                return string.Empty;
            }

            var separators = new[] { '\\', '/' };
            var first = parts[0].IndexOfAny(separators);
            var separator = first >= 0 ? parts[0][first] : Path.DirectorySeparatorChar;
            var combined = parts[0];
            foreach (var part in parts.Skip(1))
            {
                combined = combined.TrimEnd(separators) + separator + part.TrimStart(separators);
            }
            return combined;
        }
    }
}
