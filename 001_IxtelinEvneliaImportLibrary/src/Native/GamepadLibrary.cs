/*
 * Holds window message IDs and three imports from GamepadStub.dll, of which only InitGamepad takes
 * an argument, a window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.ImportLibrary.Native
{
    public class GamepadLibrary
    {
        /// <summary>
        /// The GM_ codes below lie above WM_USER (1024), in the range for application-defined
        /// messages; for example, 1443 is WM_USER + 419.
        /// </summary>
        public const int WM_USER = 0x400;

        public const int WM_DEVICECHANGE = 0x0219;  // 0x0219 Device change event. 

        //手柄状态改变 0x5A3
        public const int GM_GAMEPAD_STATE_CHANGED = 1443;

        //手柄按键改变 0x5A4
        public const int GM_GAMEPAD_BUTTON_STATE_CHANGED = 1444;

        //手柄左摇杆改变 0x5A5
        public const int GM_GAMEPAD_LEFT_ROCKER_MOVED = 1445;

        //手柄右摇杆改变 0x5A6
        public const int GM_GAMEPAD_RIGHT_ROCKER_MOVED = 1446;

        /// <summary>
        /// The bool result is read from a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("GamepadStub.dll")]
        public static extern bool InitGamepad(IntPtr mainWndHandle);

        [DllImport("GamepadStub.dll")]
        public static extern void StopGamepad();

        [DllImport("GamepadStub.dll")]
        public static extern void QueryGamepad();
    }
}
