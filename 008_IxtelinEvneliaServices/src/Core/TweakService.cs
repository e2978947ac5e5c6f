/*
 * Applies, saves and undoes registry tweaks using two XML files of the same format: a tweak
 * database of definitions and user values, and a backup of the values found before each code's
 * first tweak. StartTweak writes values and adds backups. RestoreToIxtelinDefault writes the
 * backups back and RestoreToWindowsDefault writes the database defaults; both then empty the
 * backup, which is what CheckIsOptimized tests. Each operation does its file and registry work
 * inside _tweakLock, and all but CheckIsOptimized catch failures, log them and return Exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.Helper;

namespace Ixtelin.Evnelia.Services.Core
{
    /// <summary>
    /// 系统优化服务。优化库（Tweak 列表）中每项的 ValueName 为注册表值的完整路径
    /// （如 HKEY_CURRENT_USER\Control Panel\Desktop\MenuShowDelay），ValueType 为 RegistryValueKind，
    /// ValueDefault 为Windows默认值（空表示没有该值），ValueRecom 为推荐值，ValueNew 为用户设置的新值。
    /// 优化前的值保存在备份文件中，用于撤销。
    /// </summary>
    public class TweakService : NativeSDKService, ITweakService
    {
        /// <summary>
        /// Serializes the read-modify-write of both files and the registry changes; it is per
        /// instance, so it orders calls on the same TweakService only.
        /// </summary>
        private readonly object _tweakLock = new object();

        public TweakService()
        {
            ConstantResource.CopyShippedConfigFile("Tweaks.xml");
        }

        public OperateResult StartTweak(IEnumerable<TweakItem> items, bool expertMode)
        {
            try
            {
                lock (_tweakLock)
                {
                    // Both files are read fresh on each call; a missing backup file starts as an
                    // empty collection.
                    var tweaks = ReadTweaks(ConstantResource.TweakDBFilePath);
                    var backups = ReadTweaks(ConstantResource.TweakBackupFilePath);
                    foreach (var item in items)
                    {
                        var tweak = tweaks.FirstOrDefault(t => t.Code == item.Code);
                        // Expert mode applies the user's ValueNew, otherwise the recommended
                        // value; unknown codes and empty values are skipped, so an empty value
                        // never deletes anything here.
                        var value = expertMode ? item.ValueNew : item.RecommendValue;
                        if (tweak == null || string.IsNullOrEmpty(value))
                        {
                            continue;
                        }
                        var current = ReadValue(tweak);
                        // Comparison is on strings, so ReadValue's formatting must match the
                        // stored values, e.g. a DWORD of 0xFFFFFFFF reads as "4294967295"; an
                        // unchanged value is neither written nor backed up.
                        if (current == value)
                        {
                            continue;
                        }
                        // Only a code's first tweak is backed up: a value of 400 tweaked to 100
                        // and later to 50 keeps 400 in the backup. An absent value is backed up
                        // with no value, so restoring deletes it again.
                        if (!backups.Any(b => b.Code == tweak.Code))
                        {
                            backups.Add(new Tweak { Code = tweak.Code, ValueName = tweak.ValueName, ValueType = tweak.ValueType, ValueDefault = current });
                        }
                        WriteValue(tweak, value);
                    }
                    XmlHelper.Serialize(ConstantResource.TweakBackupFilePath, backups);
                }
                return OperateResult.Success;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[TweakService] StartTweak failed.\r\n{0}", ex), null, true);
                return OperateResult.Exception;
            }
        }

        public OperateResult ImportTweaksToDB(TweakItems items)
        {
            // A null collection is rejected before taking the lock.
            if (items == null)
            {
                return OperateResult.InvalidParams;
            }
            return UpdateTweaks(items);
        }

        public bool CheckIsOptimized()
        {
            lock (_tweakLock)
            {
                // Any backup entry counts as optimized, and a missing file reads as empty, giving
                // false; read errors propagate to the caller here.
                return ReadTweaks(ConstantResource.TweakBackupFilePath).Count > 0;
            }
        }

        public OperateResult RestoreToIxtelinDefault()
        {
            try
            {
                lock (_tweakLock)
                {
                    foreach (var backup in ReadTweaks(ConstantResource.TweakBackupFilePath))
                    {
                        // A null or empty saved value deletes the registry value, returning it to
                        // absent.
                        WriteValue(backup, backup.ValueDefault);
                    }
                    // The backup is emptied only after every write succeeds; if one throws, the
                    // file keeps all entries and a later call writes them again.
                    XmlHelper.Serialize(ConstantResource.TweakBackupFilePath, new TweakCollection());
                }
                return OperateResult.Success;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[TweakService] RestoreToIxtelinDefault failed.\r\n{0}", ex), null, true);
                return OperateResult.Exception;
            }
        }

        public OperateResult RestoreToWindowsDefault()
        {
            try
            {
                lock (_tweakLock)
                {
                    foreach (var tweak in ReadTweaks(ConstantResource.TweakDBFilePath))
                    {
                        // Every database item is reset, not only tweaked ones, and an empty
                        // default deletes the value; the backup is then emptied so
                        // CheckIsOptimized reports false.
                        WriteValue(tweak, tweak.ValueDefault);
                    }
                    XmlHelper.Serialize(ConstantResource.TweakBackupFilePath, new TweakCollection());
                }
                return OperateResult.Success;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[TweakService] RestoreToWindowsDefault failed.\r\n{0}", ex), null, true);
                return OperateResult.Exception;
            }
        }

        public OperateResult SetTweakItem(TweakItem item)
        {
            return UpdateTweaks(new[] { item });
        }

        public Task<Tuple<OperateResult, IEnumerable<TweakItem>>> GetTweakItemsAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    var items = new List<TweakItem>();
                    lock (_tweakLock)
                    {
                        foreach (var tweak in ReadTweaks(ConstantResource.TweakDBFilePath))
                        {
                            // The live registry value is preferred, then the database default,
                            // then an empty string, so the item never carries null here; ValueNew
                            // falls back to that same value when the database has none.
                            var current = ReadValue(tweak) ?? tweak.ValueDefault ?? string.Empty;
                            items.Add(new TweakItem
                            {
                                Code = tweak.Code,
                                Describe = tweak.Describe,
                                ValueType = tweak.ValueType,
                                ValueName = tweak.ValueName,
                                ValueDefault = current,
                                RecommendValue = tweak.ValueRecom,
                                ValueNew = string.IsNullOrEmpty(tweak.ValueNew) ? current : tweak.ValueNew
                            });
                        }
                    }
                    return new Tuple<OperateResult, IEnumerable<TweakItem>>(OperateResult.Success, items);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[TweakService] GetTweakItems failed.\r\n{0}", ex), null, true);
                    return new Tuple<OperateResult, IEnumerable<TweakItem>>(OperateResult.Exception, new List<TweakItem>());
                }
            });
        }

        /// <summary>
        /// No native module is held, so there is nothing to release.
        /// </summary>
        public override void FreeModule()
        {
        }

        private OperateResult UpdateTweaks(IEnumerable<TweakItem> items)
        {
            try
            {
                lock (_tweakLock)
                {
                    var tweaks = ReadTweaks(ConstantResource.TweakDBFilePath);
                    var found = false;
                    foreach (var item in items)
                    {
                        // Only ValueNew of matching codes changes, and the registry is untouched;
                        // unknown codes are ignored.
                        var tweak = tweaks.FirstOrDefault(t => t.Code == item.Code);
                        if (tweak != null)
                        {
                            tweak.ValueNew = item.ValueNew;
                            found = true;
                        }
                    }
                    // If no code matched, InvalidParams is returned and the database file is not
                    // rewritten.
                    if (!found)
                    {
                        return OperateResult.InvalidParams;
                    }
                    XmlHelper.Serialize(ConstantResource.TweakDBFilePath, tweaks);
                }
                return OperateResult.Success;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[TweakService] UpdateTweaks failed.\r\n{0}", ex), null, true);
                return OperateResult.Exception;
            }
        }

        private static TweakCollection ReadTweaks(string filePath)
        {
            return File.Exists(filePath) ? XmlHelper.DeserializeFromFile<TweakCollection>(filePath) : new TweakCollection();
        }

        private static string ReadValue(Tweak tweak)
        {
            // ValueName must contain a backslash: the part before the last one is the key path and
            // the rest the value name, e.g. "...\Desktop\MenuShowDelay" gives key "...\Desktop"
            // and name "MenuShowDelay".
            int index = tweak.ValueName.LastIndexOf('\\');
            var value = Registry.GetValue(tweak.ValueName.Substring(0, index), tweak.ValueName.Substring(index + 1), null);
            // Null covers both a missing key and a missing value, since the default passed is
            // null.
            if (value == null)
            {
                return null;
            }
            if (value is string[])
            {
                return string.Join("\n", (string[])value);
            }
            if (value is int)
            {
                // A DWORD arrives as a signed int; reinterpreting it as unsigned makes 0xFFFFFFFF
                // read as "4294967295", the form WriteValue parses back. A QWORD is handled the
                // same way.
                return unchecked((uint)(int)value).ToString(CultureInfo.InvariantCulture);
            }
            if (value is long)
            {
                return unchecked((ulong)(long)value).ToString(CultureInfo.InvariantCulture);
            }
            if (value is byte[])
            {
                // Bytes become uppercase hex without dashes: {0x0A, 0xFF} reads as "0AFF".
                return BitConverter.ToString((byte[])value).Replace("-", string.Empty);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 写入注册表值，值为空时删除该值（恢复为不存在）
        /// </summary>
        private static void WriteValue(Tweak tweak, string value)
        {
            int index = tweak.ValueName.LastIndexOf('\\');
            string keyName = tweak.ValueName.Substring(0, index);
            string valueName = tweak.ValueName.Substring(index + 1);
            if (string.IsNullOrEmpty(value))
            {
                // The key path is split into its hive name and subkey, e.g.
                // "HKEY_CURRENT_USER\Control Panel\Desktop" into "HKEY_CURRENT_USER" and "Control
                // Panel\Desktop"; a missing key or value is ignored.
                int rootIndex = keyName.IndexOf('\\');
                using (var key = GetRootKey(keyName.Substring(0, rootIndex)).OpenSubKey(keyName.Substring(rootIndex + 1), true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(valueName, false);
                    }
                }
                return;
            }

            var kind = (RegistryValueKind)tweak.ValueType;
            object data;
            switch (kind)
            {
                case RegistryValueKind.DWord:
                    // Values are unsigned decimal, 0 to 4294967295, reinterpreted as the signed
                    // int the registry API takes: "4294967295" becomes -1, stored as 0xFFFFFFFF.
                    // Text outside that range throws, which the callers catch.
                    data = unchecked((int)uint.Parse(value, CultureInfo.InvariantCulture));
                    break;
                case RegistryValueKind.QWord:
                    data = unchecked((long)ulong.Parse(value, CultureInfo.InvariantCulture));
                    break;
                case RegistryValueKind.MultiString:
                    data = value.Split('\n');
                    break;
                case RegistryValueKind.Binary:
                    // Each pair of hex digits becomes one byte, so "0AFF" gives {0x0A, 0xFF}; an
                    // odd final digit is ignored.
                    data = Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16)).ToArray();
                    break;
                default:
                    data = value;
                    break;
            }
            // Registry.SetValue creates the key if it does not exist.
            Registry.SetValue(keyName, valueName, data, kind);
        }

        private static RegistryKey GetRootKey(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKEY_USERS":
                    return Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                default:
                    // Names compare case-insensitively; any other name, HKEY_CURRENT_USER
                    // included, falls to CurrentUser.
                    return Registry.CurrentUser;
            }
        }
    }
}
