/*
 * Declares the P/Invoke entry points of Boost.dll, each paired with a thin internal wrapper that
 * forwards to it unchanged. Every import uses the stdcall convention with Unicode marshaling.
 * Strings therefore cross as UTF-16, and StringBuilder arguments become writable character buffers
 * sized by their capacity. BoostController, the caller shown, converts the integer results. The
 * bool-returning imports use default bool marshaling, which reads a 4-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// Each double-underscore extern is the raw import, and the method with the same name minus the
    /// prefix forwards to it. The exceptions are SetGamesPid and GameDeskTopEnable, whose targets
    /// are __SetGamePid and __IsGameDeskTopEnable.
    /// </summary>
    internal static class BoostLibrary
    {
        // init boost module.
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __InitModule(string configDir, string powerName, string powerDescription, BoostProgressChangedCallback progressCallback, NativeDllCrashedCallback crashCallBack);

        // start boost processes
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __StartBoost(ref int boostState);


        // restore system processes from boost processes
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __Restore(ref int boostState);
        
        // stop boost processes
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static void __Stop();

        // boost detail operations
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __GetProcessesDetail(StringBuilder outputXMLBuffer, ref int bufferSize);

        /// <summary>
        /// inBlackList and needBoost use default bool marshaling as 4-byte values.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __SetProcessesBoost(string name, bool inBlackList, bool needBoost);

        /// <summary>
        /// Uses the same buffer-and-size contract as __GetProcessesDetail: the size goes in and may
        /// come back changed through the ref parameter.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __GetServicesDetail(StringBuilder outputXMLBuffer, ref int bufferSize);

        /// <summary>
        /// Receives the name and flags exactly as SetServiceStatus passes them.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __SetServicesBoost(string name, bool isThirdService, bool needBoost);

        /// <summary>
        /// The third detail getter, with the same buffer-and-size contract as the other two.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __GetOthersDetail(StringBuilder outputXMLBuffer, ref int bufferSize);

        /// <summary>
        /// Takes the item id as a UTF-16 string together with the boost flag.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __SetOthersBoost(string id, bool needBoost);

        // game show on virtual desktop
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __SetGamePid(string xmlString);

        // check is boosted
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static bool __IsBoosted();

        // exit game desktop
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __ExitGameDesk();

        /// <summary>
        /// Receives the user config directory and the auto-mode flag from ChangeConfigInfo.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static int __ChangeConfigInfo(string currentUserConfigDir, bool autoMode);

        /// <summary>
        /// Backs GameDeskTopEnable, whose wrapper name differs from this exported name.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static bool __IsGameDeskTopEnable();

        /// <summary>
        /// Returns its answer directly as a bool, with no status code to convert.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static bool __CheckExplorerEnable();

        /// <summary>
        /// Has no return value, so callers get no status from this call.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static void __StopGetOperate();

        /// <summary>
        /// Like __StopGetOperate, returns nothing to the caller.
        /// </summary>
        [DllImport("Boost.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        internal extern static void __ReleaseModel();

        /// <summary>
        /// The callback delegates are marshaled as function pointers. If the DLL keeps them for
        /// later calls, the caller has to keep the delegate objects referenced so the garbage
        /// collector does not reclaim them.
        /// </summary>
        internal static int InitModule(string configDir, string powerName, string powerDescription, BoostProgressChangedCallback progressCallback, NativeDllCrashedCallback crashCallBack)
        {
            return __InitModule(configDir, powerName, powerDescription, progressCallback, crashCallBack);
        }

        internal static int StartBoost(ref int boostState)
        {
            return __StartBoost(ref boostState);
        }

        internal static int Restore(ref int boostState)
        {
            return __Restore(ref boostState);
        }

        internal static void Stop()
        {
            __Stop();
        }

        /// <summary>
        /// bufferSize is passed by reference, so a size written by the DLL is visible to the caller
        /// after the call returns.
        /// </summary>
        internal static int GetProcessesDetail(StringBuilder outputXMLBuffer, ref int bufferSize)
        {
            return __GetProcessesDetail(outputXMLBuffer, ref bufferSize);
        }

        internal static int SetProcessesBoost(string name, bool inBlackList, bool needBoost)
        {
            return __SetProcessesBoost(name, inBlackList, needBoost);
        }

        internal static int GetServicesDetail(StringBuilder outputXMLBuffer, ref int bufferSize)
        {
            return __GetServicesDetail(outputXMLBuffer, ref bufferSize);
        }

        internal static int SetServicesBoost(string name, bool isThirdService, bool needBoost)
        {
            return __SetServicesBoost(name, isThirdService, needBoost);
        }

        internal static int GetOthersDetail(StringBuilder outputXMLBuffer, ref int bufferSize)
        {
            return __GetOthersDetail(outputXMLBuffer, ref bufferSize);
        }

        internal static int SetOthersBoost(string id, bool needBoost)
        {
            return __SetOthersBoost(id, needBoost);
        }

        internal static int SetGamesPid(string xmlString)
        {
            return __SetGamePid(xmlString);
        }

        internal static bool IsBoosted()
        {
            return __IsBoosted();
        }

        internal static int ExitGameDesk()
        {
            return __ExitGameDesk();
        }

        internal static int ChangeConfigInfo(string currentUserConfigDir, bool autoMode)
        {
            return __ChangeConfigInfo(currentUserConfigDir, autoMode);
        }

        internal static bool GameDeskTopEnable()
        {
            return __IsGameDeskTopEnable();
        }

        internal static bool CheckExplorerEnable()
        {
            return __CheckExplorerEnable();
        }

        internal static void StopGetOperate()
        {
            __StopGetOperate();
        }

        internal static void ReleaseModel()
        {
            __ReleaseModel();
        }
    }
}
