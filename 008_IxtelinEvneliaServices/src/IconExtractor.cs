/*
 * Icon extraction used by SystemFileHelper.GetGameIcon: IconExtractor reads the icon groups (RT_GROUP_ICON) of a PE file
 * through ENUMRESNAMEPROC (InteropWrappers.cs) and rebuilds each one as an .ico image; IconUtil splits a multi-image icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.Services
{
    /// <summary>
    /// Reads every icon group in the constructor and keeps each one as a complete .ico byte array,
    /// so an instance holds no module handle afterwards.
    /// </summary>
    internal class IconExtractor
    {
        /// <summary>
        /// Maps the file for resource reading only, without running its code or resolving its
        /// imports.
        /// </summary>
        private const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
        /// <summary>
        /// Standard Win32 resource type numbers for single icon images and for icon groups.
        /// </summary>
        private static readonly IntPtr RT_ICON = (IntPtr)3;
        private static readonly IntPtr RT_GROUP_ICON = (IntPtr)14;

        /// <summary>
        /// One .ico file image per icon group, in enumeration order; Count and GetIcon index into
        /// this list.
        /// </summary>
        private readonly List<byte[]> _iconData = new List<byte[]>();

        public IconExtractor(string fileName)
        {
            IntPtr hModule = LoadLibraryEx(fileName, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            // Win32Exception without arguments takes its message from the last Win32 error, which
            // SetLastError preserves for LoadLibraryEx.
            if (hModule == IntPtr.Zero)
                throw new Win32Exception();

            try
            {
                // Called once per icon group; returning true lets the enumeration continue.
                ENUMRESNAMEPROC callback = (h, type, name, param) =>
                {
                    _iconData.Add(BuildIconFile(h, name));
                    return true;
                };
                EnumResourceNames(hModule, RT_GROUP_ICON, callback, IntPtr.Zero);
                // Keeps the delegate reachable until the native enumeration that calls it has
                // returned.
                GC.KeepAlive(callback);
            }
            finally
            {
                // Freed only after each group's bytes were copied into managed arrays, so the
                // stored icons do not depend on the module.
                FreeLibrary(hModule);
            }
        }

        public int Count
        {
            get { return _iconData.Count; }
        }

        /// <summary>
        /// An index outside 0 to Count-1 throws from the list indexer.
        /// </summary>
        public Icon GetIcon(int index)
        {
            using (var stream = new MemoryStream(_iconData[index]))
            {
                return new Icon(stream);
            }
        }

        // GRPICONDIR (6 bytes + 14 per entry, ending in the RT_ICON id) -> ICONDIR (6 bytes + 16 per entry, ending in the image offset) + images.
        private static byte[] BuildIconFile(IntPtr hModule, IntPtr name)
        {
            byte[] dir = GetResourceData(hModule, name, RT_GROUP_ICON);
            // The image count is the header's third 16-bit field, at byte 4.
            int count = BitConverter.ToUInt16(dir, 4);
            var images = new byte[count][];
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(dir, 0, 6);
                // Images start right after the new directory: with 2 images the first sits at 6 +
                // 32 = 38, and a first image of 1000 bytes puts the second at 1038.
                int offset = 6 + 16 * count;
                for (int i = 0; i < count; i++)
                {
                    int entry = 6 + 14 * i;
                    // The last two bytes of each 14-byte group entry give the RT_ICON id of its
                    // image.
                    images[i] = GetResourceData(hModule, (IntPtr)BitConverter.ToUInt16(dir, entry + 12), RT_ICON);
                    // The first 8 bytes of the entry are copied as they are; the byte count is
                    // then rewritten from the image actually loaded, and the 4-byte offset takes
                    // the place of the id.
                    writer.Write(dir, entry, 8);
                    writer.Write(images[i].Length);
                    writer.Write(offset);
                    offset += images[i].Length;
                }
                // Images follow in entry order, which matches the offsets written above.
                foreach (byte[] image in images)
                    writer.Write(image);
                writer.Flush();
                return stream.ToArray();
            }
        }

        private static byte[] GetResourceData(IntPtr hModule, IntPtr name, IntPtr type)
        {
            IntPtr hResInfo = FindResource(hModule, name, type);
            if (hResInfo == IntPtr.Zero)
                throw new Win32Exception();
            // The bytes are copied out at once because the locked memory belongs to the loaded
            // module.
            IntPtr data = LockResource(LoadResource(hModule, hResInfo));
            var buffer = new byte[SizeofResource(hModule, hResInfo)];
            Marshal.Copy(data, buffer, 0, buffer.Length);
            return buffer;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool EnumResourceNames(IntPtr hModule, IntPtr lpszType, ENUMRESNAMEPROC lpEnumFunc, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindResource(IntPtr hModule, IntPtr lpName, IntPtr lpType);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LockResource(IntPtr hResData);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint SizeofResource(IntPtr hModule, IntPtr hResInfo);
    }

    internal static class IconUtil
    {
        // One Icon per image of a multi-image icon, each an .ico of a single ICONDIRENTRY.
        public static Icon[] Split(Icon icon)
        {
            if (icon == null)
                throw new ArgumentNullException("icon");

            byte[] src;
            using (var stream = new MemoryStream())
            {
                icon.Save(stream);
                src = stream.ToArray();
            }

            // In a saved .ico, entries are 16 bytes each from byte 6, with the byte length at +8
            // and the offset at +12; for i = 1 the entry starts at byte 22.
            int count = BitConverter.ToUInt16(src, 4);
            var icons = new Icon[count];
            for (int i = 0; i < count; i++)
            {
                int entry = 6 + 16 * i;
                int length = BitConverter.ToInt32(src, entry + 8);
                int offset = BitConverter.ToInt32(src, entry + 12);
                using (var stream = new MemoryStream())
                using (var writer = new BinaryWriter(stream))
                {
                    // Each output keeps the reserved and type fields, sets the count to 1, copies
                    // the entry up to and including its length, and points the offset at byte 22,
                    // right after the single entry.
                    writer.Write(src, 0, 4);
                    writer.Write((ushort)1);
                    writer.Write(src, entry, 12);
                    writer.Write(6 + 16);
                    writer.Write(src, offset, length);
                    writer.Flush();
                    // Rewound so the Icon reads the data from its header.
                    stream.Position = 0;
                    icons[i] = new Icon(stream);
                }
            }
            return icons;
        }
    }
}
