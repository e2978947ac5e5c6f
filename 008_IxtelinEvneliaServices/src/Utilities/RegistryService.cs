/*
 * Copies a registry key tree to and from the text .reg format: a header line, then one bracketed
 * key path per section followed by name=value lines. Export splits the hive from the path with
 * GetRoot, lets ExportKey walk the tree depth first into one StringBuilder, and writes the result
 * as UTF-16. Import feeds the lines from ReadLogicalLines through a loop that opens, creates or
 * deletes the key named by each bracket line, and hands each value line to ImportValue for the key
 * opened last. Import failures are logged and returned as false, while export has no catch, so its
 * errors reach the caller.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixtelin.Evnelia.Services.Utilities
{
    /// <summary>
    /// Exports a registry key (with its sub keys) to a .reg file and imports such a file, without asking,
    /// so a game's registry settings travel with its saves.
    /// </summary>
    public static class RegistryService
    {
        /// <summary>
        /// Written as the first line of every export. Import does not check it: it starts with
        /// neither '[', '"' nor '@', so the loop skips it.
        /// </summary>
        private const string Header = "Windows Registry Editor Version 5.00";

        /// <summary>
        /// Writes the key "HIVE\path" and everything under it to the file; false when the key does not exist.
        /// </summary>
        public static bool ExportResstry(string keyPath, string filePath)
        {
            string subPath;
            // For example, "HKCU\Software\Game" gives Registry.CurrentUser and subPath
            // "Software\Game". An unknown hive name gives null, and the method returns false.
            RegistryKey root = GetRoot(keyPath, out subPath);
            if (root == null)
            {
                return false;
            }
            // Opened read-only and disposed by the using block. A missing key is reported as
            // false, the same as an unknown hive.
            using (RegistryKey key = root.OpenSubKey(subPath))
            {
                if (key == null)
                {
                    return false;
                }
                var builder = new StringBuilder();
                builder.Append(Header).Append("\r\n");
                // The bracket paths keep the caller's own spelling of the hive, such as "HKCU".
                // GetRoot accepts that spelling, so the file imports back. Only trailing
                // backslashes are removed, so sub key paths join with exactly one separator.
                ExportKey(key, keyPath.TrimEnd('\\'), builder);
                // Encoding.Unicode writes UTF-16 with a byte order mark, which File.ReadAllLines
                // detects when the file is imported.
                File.WriteAllText(filePath, builder.ToString(), Encoding.Unicode);
                return true;
            }
        }

        /// <summary>
        /// Writes the keys and values of a .reg file to the registry; false when the file can't be read or applied.
        /// </summary>
        public static bool ImportRegistrySilent(string filePath)
        {
            try
            {
                // The key that value lines are written to. It is null after a deletion header or
                // an unknown hive, so the values under such a header are skipped.
                RegistryKey current = null;
                foreach (string line in ReadLogicalLines(filePath))
                {
                    if (line.StartsWith("["))
                    {
                        // The previous section's key is released before the next header replaces
                        // it.
                        current?.Dispose();
                        current = null;
                        // Strips every leading and trailing bracket, which leaves a possible "-"
                        // prefix in place.
                        string keyPath = line.Trim('[', ']');
                        string subPath;
                        // The "-" is removed only to find the hive; keyPath keeps it so the next
                        // check can see the deletion marker.
                        RegistryKey root = GetRoot(keyPath.TrimStart('-'), out subPath);
                        if (root == null)
                        {
                            continue;
                        }
                        if (keyPath.StartsWith("-"))
                        {
                            // Passing false means that deleting a key that is already absent is
                            // not an error.
                            root.DeleteSubKeyTree(subPath, false);
                        }
                        else
                        {
                            // Opens the key if it exists or creates it, with write access either
                            // way, so the value lines that follow can be set.
                            current = root.CreateSubKey(subPath);
                        }
                    }
                    else if (current != null && line.Length > 0 && (line[0] == '"' || line[0] == '@'))
                    {
                        ImportValue(current, line);
                    }
                }
                current?.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Keys and values written before the failing line stay in the registry; nothing is
                // rolled back.
                UtilityHelper.PrintLog("[RegistryService] import failed: " + filePath + "\r\n" + ex, null, true);
                return false;
            }
        }

        /// <summary>
        /// Writes the section for one key: first its values, then a recursive call for each sub
        /// key. A child therefore always appears after its parent, under a longer path. A value
        /// with an empty name is the key's default value and is written as "@".
        /// </summary>
        private static void ExportKey(RegistryKey key, string path, StringBuilder builder)
        {
            builder.Append("\r\n[").Append(path).Append("]\r\n");
            foreach (string name in key.GetValueNames())
            {
                builder.Append(name.Length == 0 ? "@" : Quote(name)).Append('=');
                // Keeps "%VAR%" text unexpanded so that ExpandString values export as stored.
                object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                switch (key.GetValueKind(name))
                {
                    case RegistryValueKind.String:
                        builder.Append(Quote((string)value));
                        break;
                    case RegistryValueKind.DWord:
                        // The value comes back as an int and is reinterpreted as unsigned, so -1
                        // is written as "dword:ffffffff" and 10 as "dword:0000000a".
                        builder.Append("dword:").Append(unchecked((uint)(int)value).ToString("x8"));
                        break;
                    case RegistryValueKind.QWord:
                        // The eight bytes are in BitConverter order, which is little-endian on
                        // Windows. For example, 1 is written as "hex(b):01,00,00,00,00,00,00,00".
                        builder.Append("hex(b):").Append(Hex(BitConverter.GetBytes((long)value)));
                        break;
                    case RegistryValueKind.ExpandString:
                        // The UTF-16 bytes of the string plus one terminating null character,
                        // which is two zero bytes.
                        builder.Append("hex(2):").Append(Hex(Encoding.Unicode.GetBytes((string)value + "\0")));
                        break;
                    case RegistryValueKind.MultiString:
                        // Each string ends with a null and the list ends with one more. For
                        // example, {"a","b"} becomes 61,00,00,00,62,00,00,00,00,00.
                        builder.Append("hex(7):").Append(Hex(Encoding.Unicode.GetBytes(string.Concat(((string[])value).Select(s => s + "\0")) + "\0")));
                        break;
                    default:
                        // Binary and every other kind are written as raw bytes. A value that is
                        // not a byte array gives "hex:" with no bytes.
                        builder.Append("hex:").Append(Hex(value as byte[] ?? new byte[0]));
                        break;
                }
                builder.Append("\r\n");
            }
            foreach (string name in key.GetSubKeyNames())
            {
                using (RegistryKey sub = key.OpenSubKey(name))
                {
                    // A sub key that can't be opened is left out of the export instead of stopping
                    // it.
                    if (sub != null)
                    {
                        ExportKey(sub, path + "\\" + name, builder);
                    }
                }
            }
        }

        /// <summary>
        /// Parses one "name=data" line and writes it to the key. For example,
        /// "\"Volume\"=dword:0000000a" sets the DWord value Volume to 10.
        /// </summary>
        private static void ImportValue(RegistryKey key, string line)
        {
            int index;
            string name;
            if (line[0] == '@')
            {
                name = string.Empty;
                index = 1;
            }
            else
            {
                // index ends up just past the closing quote of the name, so the data is taken from
                // there.
                name = Unquote(line, 0, out index);
            }
            // Removes the spaces and the '=' between the name and the data.
            string data = line.Substring(index).TrimStart().TrimStart('=').Trim();
            if (data == "-")
            {
                // A data part of "-" deletes the value. Passing false means an absent value is not
                // an error.
                key.DeleteValue(name, false);
            }
            else if (data.StartsWith("\""))
            {
                key.SetValue(name, Unquote(data, 0, out index), RegistryValueKind.String);
            }
            else if (data.StartsWith("dword:", StringComparison.OrdinalIgnoreCase))
            {
                // The hex text is parsed as unsigned and stored as its signed bit pattern, so
                // "ffffffff" is stored as -1.
                key.SetValue(name, unchecked((int)Convert.ToUInt32(data.Substring(6), 16)), RegistryValueKind.DWord);
            }
            else if (data.StartsWith("hex", StringComparison.OrdinalIgnoreCase))
            {
                int colon = data.IndexOf(':');
                // The text between "hex" and the colon, without parentheses. For example,
                // "hex(b):" gives "b", and a plain "hex:" gives "", which falls to Binary. A line
                // without a colon makes Substring throw, which ends the import through its catch.
                string kind = data.Substring(3, colon - 3).Trim('(', ')');
                // Empty entries are dropped, so a trailing comma left from a joined continuation
                // adds no byte.
                byte[] bytes = data.Substring(colon + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(b => Convert.ToByte(b.Trim(), 16)).ToArray();
                switch (kind.ToLowerInvariant())
                {
                    case "2":
                        // The trailing null characters are removed, matching the terminator that
                        // ExportKey appends.
                        key.SetValue(name, Encoding.Unicode.GetString(bytes).TrimEnd('\0'), RegistryValueKind.ExpandString);
                        break;
                    case "7":
                        // After the trailing nulls are removed, the text is split on the nulls
                        // between the strings, so "a\0b\0\0" gives {"a","b"}.
                        key.SetValue(name, Encoding.Unicode.GetString(bytes).TrimEnd('\0').Split('\0'), RegistryValueKind.MultiString);
                        break;
                    case "b":
                        // BitConverter.ToInt64 needs at least eight bytes and throws on fewer.
                        key.SetValue(name, BitConverter.ToInt64(bytes, 0), RegistryValueKind.QWord);
                        break;
                    case "4":
                        key.SetValue(name, BitConverter.ToInt32(bytes, 0), RegistryValueKind.DWord);
                        break;
                    default:
                        key.SetValue(name, bytes, RegistryValueKind.Binary);
                        break;
                }
            }
        }

        /// <summary>The file's lines with the "\" continuations of long hex values joined.</summary>
        private static IEnumerable<string> ReadLogicalLines(string filePath)
        {
            // Collects the pieces of one logical line until a piece arrives without a trailing
            // backslash.
            var pending = new StringBuilder();
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                // A line is joined with the next one only if it ends with "\", is not a key
                // header, and either already continues a value or starts a hex value. This keeps
                // key paths and other value lines from being joined.
                if (line.EndsWith("\\") && !line.StartsWith("[") && (pending.Length > 0 || line.Contains("=hex")))
                {
                    // Drops the backslash. For example, "\"Data\"=hex:01,02,\" followed by "  03"
                    // gives "\"Data\"=hex:01,02,03", because every raw line is trimmed first.
                    pending.Append(line, 0, line.Length - 1);
                    continue;
                }
                pending.Append(line);
                yield return pending.ToString();
                pending.Clear();
            }
            // A file whose last line still ends with "\" yields the collected text instead of
            // losing it.
            if (pending.Length > 0)
            {
                yield return pending.ToString();
            }
        }

        /// <summary>
        /// Splits "HIVE\sub\path" at the first backslash and maps the hive name, in any case, to a
        /// root key. Only HKLM and HKCU have short forms. A path that is null or empty gives an
        /// empty hive and returns null.
        /// </summary>
        private static RegistryKey GetRoot(string keyPath, out string subPath)
        {
            string path = (keyPath ?? string.Empty).Trim().TrimEnd('\\');
            int slash = path.IndexOf('\\');
            string hive = slash < 0 ? path : path.Substring(0, slash);
            // A bare hive name such as "HKCU" gives an empty subPath.
            subPath = slash < 0 ? string.Empty : path.Substring(slash + 1);
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    return Registry.LocalMachine;
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    return Registry.CurrentUser;
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKEY_USERS":
                    return Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                default:
                    return null;
            }
        }

        private static string Quote(string text)
        {
            // Backslashes are escaped before quotes; the other order would double the backslashes
            // that escape the quotes. For example, a"b\c becomes "a\"b\\c".
            return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// start must point at the opening quote. A backslash makes the next character literal,
        /// which reverses Quote. end is the index just past the closing quote.
        /// </summary>
        private static string Unquote(string text, int start, out int end)
        {
            var builder = new StringBuilder();
            int i = start + 1;
            for (; i < text.Length && text[i] != '"'; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                }
                builder.Append(text[i]);
            }
            end = i + 1;
            return builder.ToString();
        }

        private static string Hex(byte[] bytes)
        {
            // Lower-case pairs of hex digits joined by commas and never wrapped. For example, {1,
            // 255} gives "01,ff", and an empty array gives "".
            return string.Join(",", bytes.Select(b => b.ToString("x2")));
        }
    }
}
