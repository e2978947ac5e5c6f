namespace Ixtelin.Evnelia.Model.VR
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;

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
