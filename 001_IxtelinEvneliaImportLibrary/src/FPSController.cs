/*
 * Declares stdcall imports from K_FPS.dll that pass hook, capture, hotkey and audio settings into
 * native code. Unlike the other import classes, these members are public, so code outside this
 * assembly can call them. Strings marshal as UTF-16 and bool parameters as 4-byte Win32 BOOL
 * values. Most calls return an Int32 status that is not interpreted here.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public static class FPSController
    {
        /// <summary>
        /// The flag is an Int32 rather than a bool, so the caller chooses the integer value itself.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetHook(Int32 isSet);

        /// <summary>
        /// This call returns void, so no status comes back to the caller.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void HookInit();
      
        /// <summary>
        /// The enable argument here is an Int32, while the enable switches further down take a bool
        /// that is marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetProcessMonitorEnable(Int32 enable);

        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 GetHook();

        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetProcessCapturerPath(string processCaptureExePath);

        //录制路径过滤配置
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetFullPathFilter(string filterPath, UInt32 size);

        /// <summary>
        /// The filter string and its size travel as separate arguments, and the marshaler does not
        /// derive the size from the string.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetPathFilter(string filterPath, UInt32 size);

        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetCaptureFileType(Int32 type);

        /// <summary>
        /// Both arguments are unsigned 32-bit values, and no status is returned.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void SetVideoRecordParam(UInt32 quality, UInt32 outputSize);

        //设置截取图片配置
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static void SetScreenshotDir(string dir);

        /// <summary>
        /// The bool result is unmarshaled from a 4-byte Win32 BOOL, so any nonzero native value
        /// reads as true.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static bool AddGameName(string gameName, string gameWorkDir);

        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetAviDir(string dir);

        /// <summary>
        /// No buffer length is passed with the StringBuilder, so the capacity the caller gives it
        /// before the call is the only space the native side receives, and index picks the entry.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 GetAudioDevice(StringBuilder name, UInt32 index);

        /// <summary>
        /// win7Flag goes out as a 4-byte BOOL, next to the same kind of unsigned index that
        /// GetAudioDevice takes.
        /// </summary>
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetAudioDevice(bool win7Flag, UInt32 index);

        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetFpsPos(Int32 position);

        //设置截屏快捷功能键
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetScreenshotHotkey(Int32 key, Int32 ctrl, Int32 alt, Int32 shift);
        //设置录像快捷功能键
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetAviHotKey(Int32 key, Int32 ctrl, Int32 alt, Int32 shift);
        //设置FPS快捷功能键
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetFPSHotKey(Int32 key, Int32 ctrl, Int32 alt, Int32 shift);
        //设置录像开关
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetVideoRecordEnable(bool enable);
        //设置截屏开关
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetScreenCaptureEnable(bool enable);
        //设置帧率开关
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetFPSDisplayEnable(bool enable);
        //设置自动截取缩略图
        [DllImport("K_FPS.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 SetVideoThumbnailEnable(Int32 enable, Int32 thumbnailType);
    }
}
