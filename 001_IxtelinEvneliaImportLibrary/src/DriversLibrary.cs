/*
 * Declares internal imports from Drivers.dll: setup from a database path and crash callback,
 * teardown, and a scan that writes into a caller-supplied buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public static class DriversLibrary
    {
        [DllImport(@"Drivers.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int InitModule(string dbFilePath, NativeDllCrashedCallback crashedCallBack);
        [DllImport(@"Drivers.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FreeModule();

        /// <summary>
        /// The StringBuilder capacity and bufferSize describe the same caller buffer, and the size
        /// is passed by reference.
        /// </summary>
        [DllImport(@"Drivers.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int DriversScan(StringBuilder outputXml, ref int bufferSize);
    }
}
