/*
 * Holds the report that StartDefrag parses from the module's XML. Every time and count is kept as
 * text, and each FragmentFile lists one file with its sizes as strings.
 */
using System.Collections.Generic;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public class DefragResult
    {
        public string StartAt { get; set; }

        public string CompletedAt { get; set; }

        public string ElapsedTime { get; set; }

        public string TotalFiles { get; set; }

        public string FragmentBefore { get; set; }

        public string FragmentAfter { get; set; }

        public List<FragmentFile> FragmentFiles { get; set; }

        /// <summary>
        /// The list starts out empty, so FragmentFiles is not null when the XML has no file
        /// entries.
        /// </summary>
        public DefragResult()
        {
            this.FragmentFiles = new List<FragmentFile>();
        }
    }

    public class FragmentFile
    {
        public string FileName { get; set; }

        public string FileSize { get; set; }

        public string FragmentsSize { get; set; }
    }
}
