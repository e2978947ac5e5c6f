/*
 * Strips characters that the platform reports as invalid from a string, either for paths or for
 * file names. Both methods walk the string in place and return an empty string for null or empty
 * input.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Runtime.CompilerServices;
    using global::System.Text;

    public static class VRModelHelper
    {
        public static string RemoveInvalidPathChar(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder(s);

            char[] invalidChars = Path.GetInvalidPathChars();

            // After a removal, i is stepped back so the character that shifted into position i is
            // also tested. Without that, the second of two adjacent invalid characters would be
            // skipped.
            for (int i = 0; i < builder.Length; i++)
            {
                if (invalidChars.Contains(builder[i]))
                {
                    builder.Remove(i,1);
                    i--;
                }
            }

            return builder.ToString();
        }

        public static string RemoveInvalidFileNameChar(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder(s);

            char[] invalidChars = Path.GetInvalidFileNameChars();

            // Same in-place scan as the path variant, but against the stricter file-name set.
            for (int i = 0; i < builder.Length; i++)
            {
                if (invalidChars.Contains(builder[i]))
                {
                    builder.Remove(i, 1);
                    i--;
                }
            }

            return builder.ToString();
        }
    }
}
