/*
 * Gathers unrelated static helpers for a WPF client: text and XML tweaks, visual-tree searches,
 * launching games through Win32 process creation, hotkey text, registry reads and writes, logging,
 * stack-based call descriptions, date comparison and color parsing. Most methods stand alone, and
 * the only shared state is the two compiled regexes and the stack limit constant. Some methods
 * depend on others in this class: LaunchGame logs through PrintLog and releases handles with
 * ClosePInfoHandles, and GetInstalledApplicationCount checks keys with CheckRegistryKeyExist. The
 * view-aware registry accessors resolve roots through GetHiveHandle, and the GetMethodDescription
 * overloads all end in the stackIndex version.
 */
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.WPF.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.WPF.Library.Logging;
using System.ComponentModel;

namespace Ixtelin.Evnelia.Services
{
    /// <summary>
    /// 工具方法
    /// </summary>
    public static class UtilityHelper
    {
        /// <summary>
        /// Frame limit checked by ValidStackCount; a call stack deeper than this makes that method
        /// throw.
        /// </summary>
        public const int DefaultMaxStackCount = 1000;
        /// <summary>
        /// Lazy match from a '&lt;' to the nearest '&gt;', so each tag is removed on its own rather
        /// than everything between the first '&lt;' and the last '&gt;'; '.' does not cross a
        /// newline, so a tag broken over lines is left in place.
        /// </summary>
        private static readonly Regex HtmlTagRegex = new Regex(@"\</?.*?/?\>");

        /// <summary>
        /// 将Html元素转为文本
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string ConvertHtmlToText(string html)
        {
            // Tags are stripped before entity decoding, so an escaped "&lt;b&gt;" survives as the
            // literal text "<b>" instead of being removed as a tag; null input yields an empty
            // string.
            string regExTag = HtmlTagRegex.Replace(html ?? string.Empty, string.Empty);
            return HttpUtility.HtmlDecode(regExTag);
        }

        /// <summary>
        /// 将相对路径转换为绝对路径
        /// </summary>
        /// <param name="relatedPath"></param>
        /// <returns></returns>
        public static string ConvertToAbsolutePath(string relatedPath)
        {
            return string.Format("pack://application:,,,{0}", relatedPath);
        }

        /// <summary>
        /// 修正游戏的名称
        /// </summary>
        /// <param name="gameName"></param>
        /// <returns></returns>
        public static string ReviseGameName(this string gameName)
        {
            // Each colon becomes a space, so "A:B" yields "A B"; null yields an empty string.
            return (gameName ?? string.Empty).Replace(':', ' ');
        }

        /// <summary>
        /// Requires exactly one '@', no whitespace, and at least one dot after the '@'; the part
        /// after the last dot cannot be empty, so "x@y" and "x@y." both fail.
        /// </summary>
        private static readonly Regex EmailAddressRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s\.]+$");

        /// <summary>
        /// 是否为有效的邮箱地址（name@domain.tld）
        /// </summary>
        public static bool IsValidEmailAddress(this string address)
        {
            // Null and empty strings are rejected before the regex runs.
            return !string.IsNullOrEmpty(address) && EmailAddressRegex.IsMatch(address);
        }

        /// <summary>
        /// 根据父级元素获取所有拥有此父级的子元素的集合
        /// </summary>
        /// <typeparam name="T"> 元素类型泛型参数</typeparam>
        /// <param name="parent"> 父级元素</param>
        /// <returns> 是父级元素的子元素的泛型集合 </returns>
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first pre-order walk: a matching child is yielded before its own descendants,
            // and the search still descends into matching children. Because this is an iterator,
            // the tree is only walked while the result is enumerated.
            int childCount = VisualTreeHelper.GetChildrenCount(parent);

            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                    // 若获取的子元素与参数制定的泛型类型一致时，返回
                    if (child is T)
                    {
                        yield return child as T;
                    }

                    // 递归调用
                    foreach (var item in FindChildren<T>(child))
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// 遍历视觉树，递归查找可视元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindFirstVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Depth-first search that returns the first element of type T; once an element
            // matches, its descendants are not searched. Returns null when nothing matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindFirstVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// 查找指定名称的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        public static T FindFirstVisualChild<T>(DependencyObject obj, string childName) where T : DependencyObject
        {
            // Requires both the type and the Name value to match; an element of type T with a
            // different name is still searched inside, so a deeper element with the right name can
            // be returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T && (child.GetValue(FrameworkElement.NameProperty).ToString() == childName))
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindFirstVisualChild<T>(child, childName);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <returns></returns>
        public static string GetNativeLastError()
        {
            return WinApi.GetLastError().ToString();
        }

        /// <summary>
        /// 启动游戏
        /// </summary>
        /// <param name="game"></param>
        public static void LaunchGame(Game game)
        {
            // Every failure, including a null LauncherHelper list, ends in the catch below, which
            // only logs, so callers get no error signal.
            try
            {
                // Lets the child process leave the job object that holds this process.
                const uint CREATE_BREAKAWAY_FROM_JOB = 0x01000000;

                var pInfo = new WinApi.PROCESS_INFORMATION();
                var sInfo = new WinApi.STARTUPINFO();

                // CreateProcess requires cb to hold the structure size before the call.
                sInfo.cb = Marshal.SizeOf(sInfo);

                PrintLog(String.Concat("CREATE_BREAKAWAY_FROM_JOB: ", CREATE_BREAKAWAY_FROM_JOB));
                //重启进程，出来的新进程相对当前进程是独立的,主要处理WIN7 归属于任务中的进程问题
                if (game.Category == Model.Core.GameCategory.URL)
                {
                    // URL games are opened by handing the URL to explorer.exe, which passes it on
                    // to whatever handler is registered for it.
                    string path = string.Format("explorer.exe {0}", game.LaunchUrl);
                    WinApi.CreateProcess(null, path, IntPtr.Zero, IntPtr.Zero, false, CREATE_BREAKAWAY_FROM_JOB, IntPtr.Zero, null, ref sInfo, out pInfo);
                    WinApi.GetLastError();
                    PrintLog(string.Format("Create process path: {0}; CREATE_BREAKAWAY_FROM_JOB: {1}", path, CREATE_BREAKAWAY_FROM_JOB.ToString()), null, true);
                    ClosePInfoHandles(pInfo);
                }
                else
                {
                    
                    // Prefers the first helper entry whose trimmed text ends in ".exe", compared
                    // case-insensitively, and falls back to LaunchExe when none qualifies.
                    string helperExe = game.LauncherHelper.FirstOrDefault(p => p.Trim().EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase));
                    if (string.IsNullOrEmpty(helperExe))
                    {
                        helperExe = game.LaunchExe ?? string.Empty;
                    }
                    // An executable name containing either literal substring, compared in lower
                    // case, is handed to the scanner by GUID instead of being started here.
                    if (helperExe.ToLowerInvariant().Contains("lol") || helperExe.ToLowerInvariant().Contains("英雄联盟"))
                    {
                        Singleton<IxtelinGameScanner>.Instance.LaunchGame(game.GUID);
                    }
                    else
                    {
                        string path = string.Empty;
                        // On Windows 7, a shortcut holding the arguments and working directory is
                        // written to the application directory and opened through explorer.exe.
                        // Every launch overwrites the same shortcut file.
                        if (SystemInfo.SystemVersion == OSVersion.Win7)
                        {
                            Shortcut short1 = new Shortcut();
                            short1.Arguments = game.LaunchParams;
                            short1.Path = helperExe;
                            short1.WorkingDirectory = game.WorkPath;
                            string shortCutFilePath = AppDomain.CurrentDomain.BaseDirectory + "GameShortcut.lnk";
                            path = shortCutFilePath;
                            short1.Save(shortCutFilePath);
                            path = string.Format("explorer.exe \"{0}\"", shortCutFilePath);
                        }
                        else
                            path = string.Format("\"{0}\" {1}", helperExe, game.LaunchParams);

                        // The game's WorkPath is passed as the current directory of the new
                        // process.
                        var isSucc = WinApi.CreateProcess(null, path, IntPtr.Zero, IntPtr.Zero, false, CREATE_BREAKAWAY_FROM_JOB, IntPtr.Zero, game.WorkPath, ref sInfo, out pInfo);
                        WinApi.GetLastError();
                        PrintLog(string.Format("Create process path: {0}; createresult:{1}; getlasterror:{2}; CREATE_BREAKAWAY_FROM_JOB: {3}", path, isSucc, WinApi.GetLastError(), CREATE_BREAKAWAY_FROM_JOB.ToString()), null, true);
                        // Both handles returned by CreateProcess are released right away; this
                        // does not stop the started process.
                        ClosePInfoHandles(pInfo);
                    }
                    
                }

                //重启的新进程可与其它进程不属于一个任务，这样其它进程结束不会影响重启的新进程。
            }
            catch (Exception ex)
            {
                string msg = string.Format("Start application failed. FilePath: {0} ,WorkingDirectory: {1}\r\nException: {0}", game.LaunchExe, game.WorkPath, ex.ToString());
                Singleton<Log4netLogger>.Instance.LogError(string.Format("{0}\r\n{1}", msg, ex.ToString()));
            }
        }


        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Closes the process and thread handles of a PROCESS_INFORMATION, skipping zero handles,
        /// so this is harmless after a failed CreateProcess that left them empty.
        /// </summary>
        private static void ClosePInfoHandles(WinApi.PROCESS_INFORMATION pInfo)
        {
            if (pInfo.hProcess != IntPtr.Zero)
            {
                CloseHandle(pInfo.hProcess);
            }
            if (pInfo.hThread != IntPtr.Zero)
            {
                CloseHandle(pInfo.hThread);
            }
        }

        /// <summary>
        /// 生成快捷键文字
        /// </summary>
        /// <param name="hotkeyValue"></param>
        /// <returns></returns>
        public static string GenerateHotkeyText(string hotkeyValue)
        {
            // Input has the form "modifiers+key", where modifiers is the integer value of WPF
            // ModifierKeys flags. For example, "6+k" renders as "Ctrl + Shift + " followed by the
            // name of key code k. A string without '+' is a key code alone, and an empty key part
            // leaves only the modifier text.
            var valueKeys = hotkeyValue.Split('+').ToList();
            var strBuffur = new StringBuilder();
            if (valueKeys.Count == 1)
            {
                strBuffur.Append(GetKeyName(valueKeys[0]));
            }
            else
            {
                strBuffur.Append(GetModifierKeysName(valueKeys[0]));
                if (!string.IsNullOrEmpty(valueKeys[1]))
                {
                    strBuffur.Append(GetKeyName(valueKeys[1]));
                }
            }
            return strBuffur.ToString();
        }

        #region private method

        /// <summary>
        /// 获取控制键的名称
        /// </summary>
        /// <param name="mkeyValue"></param>
        /// <returns></returns>
        private static string GetModifierKeysName(string mkeyValue)
        {
            // Only Control, Shift and Alt are rendered, always in that order and each with a
            // trailing " + "; a non-numeric value makes int.Parse throw.
            var key = (ModifierKeys)Enum.ToObject(typeof(ModifierKeys), int.Parse(mkeyValue));
            var sBuffer = new StringBuilder();
            if (key.HasFlag(ModifierKeys.Control))
            {
                sBuffer.Append("Ctrl + ");
            }
            if (key.HasFlag(ModifierKeys.Shift))
            {
                sBuffer.Append("Shift + ");
            }
            if (key.HasFlag(ModifierKeys.Alt))
            {
                sBuffer.Append("Alt + ");
            }
            return sBuffer.ToString();
        }

        /// <summary>
        /// 转换按键名称
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        private static string GetKeyName(string keyValue)
        {
            //rzvirtualkeycode
            int keyInt = int.Parse(keyValue);
            // A fixed set of key codes maps straight to punctuation text, and several pairs of
            // codes share one symbol.
            switch (keyInt)
            {
                case 146:
                    return "`";
                case 87:
                case 143:
                    return "-";
                case 141:
                    return "=";
                case 149:
                    return "[";
                case 151:
                    return "]";
                case 140:
                    return ";";
                case 152:
                    return "'";
                case 150:
                    return "\\";
                case 142:
                    return ",";
                case 88:
                case 144:
                    return ".";
                case 89:
                case 145:
                    return "/";
                case 84:
                    return "*";
                case 85:
                    return "+";
            }
            // Any code not listed above is converted by WPF's KeyConverter to its invariant text.
            var converter = new KeyConverter();
            return converter.ConvertToInvariantString(keyInt);
        }
        #endregion
        /// <summary>
        /// string 转 color
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Color ConvertStringToColor(string value)
        {
            // Accepts the forms WPF's ColorConverter understands, such as known color names or
            // "#RRGGBB"; unparseable text makes it throw.
            return (Color)ColorConverter.ConvertFromString(value);
        }

        /// <summary>
        /// 计算总共安装软件个数
        /// </summary>
        /// <returns></returns>
        public static int GetInstalledApplicationCount()
        {
            // Adds up the Uninstall subkey counts from the current user, from the local machine,
            // and, on 64-bit Windows, from the 64-bit registry view. Each subkey counts once
            // whatever it contains.
            int count = 0;
            using (RegistryKey localCurrent = Registry.CurrentUser)
            {

                string uninstallPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall"; //安装程序对应的注册表路径
                string parentPath = @"Software\Microsoft\Windows\CurrentVersion\"; //安装程序对应的注册表路径
                // The parent key is opened first so that a missing Uninstall key is skipped rather
                // than opened.
                using (RegistryKey parentKey = localCurrent.OpenSubKey(parentPath))
                if (CheckRegistryKeyExist(parentKey, "Uninstall"))
                {
                    using (RegistryKey currentAllApps = localCurrent.OpenSubKey(uninstallPath))
                    if (currentAllApps != null)
                    {
                        count += currentAllApps.SubKeyCount; //计算数目
                    }
                }
            }

            using (RegistryKey loalMachine = Registry.LocalMachine)
            {
                var is64BitOS = Environment.Is64BitOperatingSystem;
                string uninstallPath = @"Software\Microsoft\Windows\CurrentVersion\"; //安装程序对应的注册表路径
                // On 64-bit Windows the 32-bit entries sit under Wow6432Node; on 32-bit Windows
                // the native path is used.
                if (is64BitOS)
                {
                    uninstallPath = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\";
                }
                using (RegistryKey parentKey = loalMachine.OpenSubKey(uninstallPath))
                if (CheckRegistryKeyExist(parentKey, "Uninstall"))
                {
                    using (RegistryKey localMachineAllApps = loalMachine.OpenSubKey(uninstallPath + "Uninstall"))
                    if (localMachineAllApps != null)
                    {
                        count += localMachineAllApps.SubKeyCount; //计算数目
                    }
                }
                if (is64BitOS)
                {
                    // The 64-bit view is opened explicitly because the plain LocalMachine key may
                    // be redirected to the 32-bit view when this process runs as 32-bit.
                    using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    using (RegistryKey localMachine64Apps = localMachine64.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall"))
                    if (localMachine64Apps != null)
                    {
                        count += localMachine64Apps.SubKeyCount; //计算数目
                    }
                }
                return count;
            }


        }

        /// <summary>
        /// 执行动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void StartAnimation(FrameworkElement element, double? from, double? to, Action action)
        {
            // Animates Opacity over 150 ms. A null From or To makes WPF use the current value at
            // that end.
            var sb = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromMilliseconds(150))
            };
            // The callback runs once the animation completes; a null action is ignored.
            sb.Completed += (e, s) =>
            {
                if (action != null)
                {
                    action();
                }
            };
            // Starting a new animation on Opacity replaces any running one on the same element.
            element.BeginAnimation(UIElement.OpacityProperty, sb);
        }

        /// <summary>
        /// Xml标准修正
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToStandardXml(this string str)
        {

            // The declaration is always prepended, with no check for one already present in the
            // input.
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-16\"?>");
            sb.Append(str);
            return sb.ToString();
        }

        #region private methoed


        /// <summary>
        /// 检查是否存在指定的sunkey节点
        /// </summary>
        /// <param name="parentKey"></param>
        /// <param name="subKeyName"></param>
        /// <returns></returns>
        private static bool CheckRegistryKeyExist(RegistryKey parentKey, string subKeyName)
        {
            // A null parent, such as the result of opening a missing key, counts as "not found".
            if (parentKey == null)
            {
                return false;
            }
            // Exact, case-sensitive comparison against the subkey names.
            return parentKey.GetSubKeyNames().Any(k => k == subKeyName);
        }
        #endregion

        /// <summary>
        /// 显示桌面
        /// </summary>
        public static void ShowDesktop()
        {
            // Late-bound COM call through the shell object; ToggleDesktop switches state, so a
            // second call restores the windows.
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            dynamic shellApp = Activator.CreateInstance(shellType);
            shellApp.ToggleDesktop();
        }
        /// <summary>
        ///  显示活动窗口到前面
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static bool BringWindowToTop(IntPtr handle)
        {
            return WinApi.BringWindowToTop(handle);
        }

        /// <summary>
        /// 服务器地址的主机是否写成 IP 地址（指向本机的地址下没有地区子域名）
        /// </summary>
        public static bool IsIPAddressHost(string address)
        {
            Uri uri;
            // Relative or unparseable strings return false; a URL whose host is a DNS name also
            // returns false, and only IPv4 or IPv6 literal hosts return true.
            return Uri.TryCreate(address, UriKind.Absolute, out uri)
                && (uri.HostNameType == UriHostNameType.IPv4 || uri.HostNameType == UriHostNameType.IPv6);
        }

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string GetStringResources(string keyName)
        {
            // The lookup includes merged dictionaries; a missing key or a null resource yields an
            // empty string rather than throwing.
            object value = Application.Current.Resources[keyName];
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取游戏商城货币符号
        /// </summary>
        /// <param name="regionInfo"></param>
        /// <returns></returns>
        public static string GetGameStoreCurrencySymbol(RegionInfo regionInfo)
        {
            // Returns the region's currency symbol unchanged.
            return regionInfo.CurrencySymbol;
        }

        /// <summary>
        /// 获取Origin安装路径
        /// </summary>
        /// <returns></returns>
        public static string GetOriginInstalledPath()
        {
            try
            {
                // Returns the key's "ClientPath" value as text; a missing key, a missing value or
                // any registry error yields an empty string.
                using (var localMachine = Registry.LocalMachine)
                {
                    var originKey = localMachine.OpenSubKey("SOFTWARE\\Origin");
                    if (originKey == null)
                    {
                        return string.Empty;
                    }
                    var installedPath = originKey.GetValue("ClientPath");
                    return installedPath == null ? string.Empty : installedPath.ToString();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        #region wind 64 reg view
        /// <summary>
        /// Maps a RegistryHive to the predefined root key handle value that the Win32 registry API
        /// uses; a hive with no match yields IntPtr.Zero.
        /// </summary>
        private static IntPtr GetHiveHandle(RegistryHive hive)
        {
            IntPtr hiveHandle = IntPtr.Zero;
            var HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
            var HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
            var HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
            var HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
            var HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
            var HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
            var HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));

            switch (hive)
            {
                case RegistryHive.ClassesRoot:
                    hiveHandle = HKEY_CLASSES_ROOT;
                    break;
                case RegistryHive.CurrentUser:
                    hiveHandle = HKEY_CURRENT_USER;
                    break;
                case RegistryHive.LocalMachine:
                    hiveHandle = HKEY_LOCAL_MACHINE;
                    break;
                case RegistryHive.Users:
                    hiveHandle = HKEY_USERS;
                    break;
                case RegistryHive.PerformanceData:
                    hiveHandle = HKEY_PERFORMANCE_DATA;
                    break;
                case RegistryHive.CurrentConfig:
                    hiveHandle = HKEY_CURRENT_CONFIG;
                    break;
                case RegistryHive.DynData:
                    hiveHandle = HKEY_DYN_DATA;
                    break;
                default:
                    break;
            }
            return hiveHandle;
        }

        /// <summary>
        /// Opens the hive through its raw handle in the requested view, so a 32-bit process can
        /// read 64-bit entries and the reverse. The subkey must exist, because its handle is used
        /// without a null check.
        /// </summary>
        public static object GetValueWithRegView(RegistryHive hive, string keyName, string valueName, RegistryView view)
        {
            using (var rootKey = RegistryKey.FromHandle(new Microsoft.Win32.SafeHandles.SafeRegistryHandle(GetHiveHandle(hive), true), view))
            using (var installedkey = rootKey.OpenSubKey(keyName))
            using (var rootWin32Key = RegistryKey.FromHandle(installedkey.Handle, view))
            {
                var value = rootWin32Key.GetValue(valueName);
                return value;
            }
        }

        /// <summary>
        /// Same path as the read method, but the subkey is opened writable before SetValue; the key
        /// must already exist, since it is not created here.
        /// </summary>
        public static void SetValueWithRegView(RegistryHive hive, string keyName, string valueName, object value, RegistryValueKind kind, RegistryView view)
        {
            using (var rootKey = RegistryKey.FromHandle(new Microsoft.Win32.SafeHandles.SafeRegistryHandle(GetHiveHandle(hive), true), view))
            using (var installedkey = rootKey.OpenSubKey(keyName, true))
            using (var rootWin32Key = RegistryKey.FromHandle(installedkey.Handle, view))
            {
                rootWin32Key.SetValue(valueName, value, kind);
            }
        }
        #endregion

        #region rtslog

        /// <summary>
        /// Routes one message to several sinks depending on its flags: console output, Debug
        /// output, or the log4net info log. The log entry carries the version of the entry
        /// assembly. Any exception during logging is swallowed, so logging never disturbs the
        /// caller.
        /// </summary>
        public static void PrintLog(this string content, ConsoleColor? color = null, bool writable = false, bool console = false, bool exceptionLog = false, bool isOnlyDebug = false, bool isDebug = false)
        {
            try
            {
                if (console)
                {
                    Console.WriteLine(content);
                }
                if (isOnlyDebug || isDebug)
                {
                    Debug.WriteLine(content);
                }
                if (writable || exceptionLog)
                {
                    Singleton<Log4netLogger>.Instance.LogInfo("\r\n****** Ixtelin Cortex Version: {0} ******\r\n{1}\r\n", Assembly.GetEntryAssembly().GetName().Version.ToString(), content);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// 校验栈容量
        /// </summary>
        public static void ValidStackCount()
        {
            // Counts the frames above this call; deep recursion can call this to fail before the
            // runtime's own stack limit is reached.
            int maxFrameCount = DefaultMaxStackCount;
            if (new StackTrace().FrameCount > maxFrameCount)
            {
                throw new StackOverflowException(string.Format("Stack count can not bigger than {0}", maxFrameCount));
            }
        }

        /// <summary>
        /// 获取方法的详细参数
        /// </summary>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static string GetMethodDescription(params object[] parameterValues)
        {
            // Skipping two frames, this overload and the stackIndex overload, describes the method
            // that called this.
            return GetMethodDescription(2, parameterValues);
        }

        /// <summary>
        /// 获取调用方法
        /// </summary>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static string GetCallerMethodDescription(params object[] parameterValues)
        {
            // Skips one frame more than GetMethodDescription, so it describes the caller of the
            // method that calls this.
            return GetMethodDescription(3, parameterValues);
        }

        /// <summary>
        /// 获取指定堆栈顺序的方法
        /// </summary>
        /// <param name="stackIndex"></param>
        /// <param name="parameterValues"></param>
        /// <returns></returns>
        public static string GetMethodDescription(int stackIndex, params object[] parameterValues)
        {
            StringBuilder sb = new StringBuilder();
            // Frame 0 of a trace built with skipped frames is the method being described.
            StackTrace st = new StackTrace(stackIndex);

            if (st.FrameCount <= 0)
            {
                return "";
            }
            MethodBase method = st.GetFrame(0).GetMethod();
            if (method == null)
            {
                return "";
            }

            sb.Append(string.Format("{0}.{1}(", GetDeclaringTypeName(method.DeclaringType), method.Name));

            ParameterInfo[] paramInfos = method.GetParameters();

            // Values are paired with parameters by position, and extra values or extra parameters
            // are left out. For example, Foo(int a, string b) described with (5, "x") gives
            // "Type.Foo(a:5,b:x)".
            for (int i = 0; i < parameterValues.Length && i < paramInfos.Length; i++)
            {
                sb.Append(string.Format("{0}:{1}", paramInfos[i].Name, GetObjectDescription(parameterValues[i])));
                if (i < parameterValues.Length - 1)
                {
                    sb.Append(',');
                }
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// 递归获取所有嵌套的类名
        /// </summary>
        /// <param name="declType"></param>
        /// <returns></returns>
        public static string GetDeclaringTypeName(Type declType)
        {
            // Builds the chain of outer types for nested types, so Inner inside Outer gives
            // "Outer.Inner". Namespaces are omitted, and generic types keep their arity suffix, as
            // in List`1.
            if (!declType.IsNested)
            {
                return declType.Name;
            }
            else
            {
                return string.Format("{0}.{1}", GetDeclaringTypeName(declType.DeclaringType), declType.Name);
            }
        }

        /// <summary>
        /// 获取对象的描述
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static string GetObjectDescription(object obj)
        {
            // Keeps descriptions short: strings are cut to 100 characters, primitives and enums
            // use ToString, and other types give their type name.
            if (obj == null)
            {
                return "null";
            }
            if (obj is string)
            {
                string val = obj as string;
                if (val.Length > 100)
                {
                    return val.Substring(0, 100);
                }
                else
                {
                    return val;
                }
            }
            Type type = obj.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return obj.ToString();
            }
            if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                // A collection is shown only as its element count, for example "[3]"; counting
                // enumerates the whole sequence.
                return string.Format("[{0}]", (obj as IEnumerable).Cast<Object>().LongCount());
            }
            return type.Name;
        }

        public static IntPtr GetForegroundWindow()
        {
            // Thin wrappers that pass straight through to the WinApi calls of the same name.
            return WinApi.GetForegroundWindow();
        }

        public static uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId)
        {
            return WinApi.GetWindowThreadProcessId(hWnd, out processId);
        }

        public static uint GetCurrentProcessId()
        {
            return WinApi.GetCurrentProcessId();
        }

        public static bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            return WinApi.PostMessage(hWnd, Msg, wParam, lParam);
        }

        public static int CaculateAge(DateTime birthday)
        {
            // Both dates become yyyyMMdd integers, so their difference keeps the whole years in
            // front of the last four digits. For example, a difference of 239999 means one day
            // short of 24 years, and dropping the last four digits gives 23.
            int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            int btiday = int.Parse(birthday.ToString("yyyyMMdd"));

            var ageStr = (today - btiday).ToString();
            // A birthday later than today returns 0.
            if (today - btiday < 0)
            {
                return 0;
            }

            var age = "0";
            // Differences of four digits or fewer, which are under one full year, leave age at
            // "0".
            if (ageStr.Length > 4)
            {
                age = ageStr.Substring(0, ageStr.Length - 4);
            }


            return int.Parse(age);
        }

        /// <summary>
        /// Passes straight through to WinApi.DeleteToRecycleBin.
        /// </summary>
        public static bool DeleteToRecycleBin(string path)
        {
            return WinApi.DeleteToRecycleBin(path);
        }

        public static bool StartWithWindows(bool started)
        {
            RegistryKey key1 = null;
            try
            {
                // Uses the machine-wide Run key, which needs write access to LocalMachine; any
                // failure, such as missing rights, returns false.
                using (key1 = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    string keyName = "IxtelinCortex";

                    if (started)
                    {
                        // The value is the full path of the executable followed by the "-autorun"
                        // argument.
                        string keyValue = string.Format("{0} -autorun", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ixtelin.GameBooster.exe"));
                        key1.SetValue(keyName, keyValue);
                    }
                    else
                    {
                        // Passing false makes a missing value a no-op instead of an error.
                        key1.DeleteValue(keyName, false);
                    }

                    return true;
                }

            }
            catch
            {

                return false;
            }
        }

        public static bool IsStartWithWindow()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (key == null)
                    {
                        return false;
                    }
                    string keyName = "IxtelinCortex";
                    string keyValue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ixtelin.GameBooster.exe");

                    // Prefix match, ignoring case, so the trailing "-autorun" argument written by
                    // StartWithWindows still matches. A missing value ends in the catch and yields
                    // false.
                    return (key.GetValue(keyName) as string).StartsWith(keyValue, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch
            {
                return false;
            }

        }


        public static int GetCurrentIEMajorVersion()
        {
            string ieversion = GetIEVersion();
            if (string.IsNullOrEmpty(ieversion))
            {
                return 0;
            }
            // Takes the text before the first dot, so "11.0.1" gives 11; a missing version gives
            // 0.
            return int.Parse(ieversion.Split('.')[0]);
        }

        public static string GetIEVersion()
        {
            try
            {
                using (var iekey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Internet Explorer"))
                {
                    if (iekey == null)
                    {
                        return string.Empty;
                    }
                    // Reads the "Version" value; a missing key, a missing value or any error gives
                    // an empty string.
                    var value = iekey.GetValue("Version");
                    return value == null ? string.Empty : value.ToString();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string GetLatestIEVersion()
        {

            try
            {
                using (var iekey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Internet Explorer"))
                {
                    if (iekey == null)
                    {
                        return string.Empty;
                    }
                    // Same lookup as GetIEVersion, but reads the "svcVersion" value.
                    var value = iekey.GetValue("svcVersion");
                    return value == null ? string.Empty : value.ToString();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Compare 2 dates
        /// </summary>
        /// <param name="first"></param>
        /// <param name="sencod"></param>
        /// <returns>if first is newer and more than 60 second , return greate than zero value;
        /// if first is older and more than 60 second, return less than zero.
        /// if first and second is equal , retrun zero</returns>
        public static int DateTimeEqual(DateTime? first, DateTime? sencod)
        {
            // A missing date sorts before a present one, and two missing dates are equal.
            if (!first.HasValue && sencod.HasValue)
            {
                return -1;
            }
            else if (first.HasValue && !sencod.HasValue)
            {
                return 1;
            }
            if (!first.HasValue && !sencod.HasValue)
            {
                return 0;
            }

            // The cast truncates toward zero, and any difference of 60 seconds or less is treated
            // as equal. For example, 90 s gives 1, -90 s gives -1, and 60.9 s truncates to 60 and
            // gives 0.
            var totalSeconts = (long)(first.Value - sencod.Value).TotalSeconds;
            if (totalSeconts > 60)
            {
                return 1;
            }
            if (totalSeconts < -60)
            {
                return -1;
            }
            return 0;
        }

        public static int DateTimeCompare(this DateTime? first, DateTime? sencod)
        {
            // Extension form of DateTimeEqual with the same results.
            return DateTimeEqual(first, sencod);
        }

        public static global::System.Windows.Media.Color HexToColor(string value)
        {
            // Parses the text as a base-16 integer, so "FF8000" gives R 255, G 128, B 0.
            global::System.Drawing.Color drawingColor = global::System.Drawing.Color.FromArgb(global::System.Convert.ToInt32(value, 16));

            // Alpha is always set to 255, so any alpha byte in the input is ignored.
            return global::System.Windows.Media.Color.FromArgb(255, drawingColor.R, drawingColor.G, drawingColor.B);
        }
    }
}
