/*
 * Declares internal stdcall imports from GameScanner.dll and an enum of file operation codes. Four
 * of the functions return data by writing into a caller-supplied StringBuilder whose size is
 * passed by reference.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// Values 1 to 4 match the Win32 FO_MOVE, FO_COPY, FO_DELETE and FO_RENAME codes used by
    /// SHFileOperation, so they must not be renumbered.
    /// </summary>
    public enum FileOperationType : uint
    {
        FO_MOVE = 0x0001,
        FO_COPY = 0x0002,
        FO_DELETE = 0x0003,
        FO_RENAME = 0x0004,
    }

    internal static class GameManageLibrary
    {
        /// <summary>
        /// The crash callback goes to native code and must stay referenced while the module can
        /// call it.
        /// </summary>
        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int InitModule(string configDir,string userGameConfigDir, NativeDllCrashedCallback callBack);

        /// <summary>
        /// useCache is marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetGames(StringBuilder outputXml, ref int bufferSize,bool useCache);

        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int AddGame(string filePath, StringBuilder outputXml, ref int bufferSize);

        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int DownloadDB();

        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int UploadGameInfo();

        /// <summary>
        /// gameID is a StringBuilder, so it is marshaled as a writable buffer, while field and
        /// value are passed as read-only strings.
        /// </summary>
        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int UpdateGameInfo(StringBuilder gameID, string field, string value);

        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetLocalGamesList(string filterGames, StringBuilder ouputXml, ref int bufferSize);

        [DllImport(@"GameScanner.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetFileBasicInfo(string filePath, StringBuilder ouputXml, ref int bufferSize);
    }
}
