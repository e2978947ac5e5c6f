// Stand-in for the shell-link class UtilityHelper.LaunchGame (008) uses to start a game through a .lnk on Windows 7;
// its library is not served. Save writes the MS-SHLLINK binary format: the target as a local path, the working
// directory and the arguments.
using System;
using System.IO;
using System.Text;

namespace Ixtelin.WPF.Library.Helper
{
    public class Shortcut
    {
        private const int HasLinkInfo = 0x02, HasWorkingDir = 0x10, HasArguments = 0x20, IsUnicode = 0x80;
        private const int LinkInfoHeaderSize = 0x1C, VolumeIdSize = 0x11;

        public string Path { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        public void Save(string fileName)
        {
            int flags = HasLinkInfo | IsUnicode
                | (string.IsNullOrEmpty(WorkingDirectory) ? 0 : HasWorkingDir)
                | (string.IsNullOrEmpty(Arguments) ? 0 : HasArguments);
            byte[] target = Encoding.Default.GetBytes(Path ?? string.Empty);
            int suffixOffset = LinkInfoHeaderSize + VolumeIdSize + target.Length + 1;

            using (var writer = new BinaryWriter(File.Create(fileName)))
            {
                // ShellLinkHeader
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(flags);
                writer.Write(0x80);             // FILE_ATTRIBUTE_NORMAL
                writer.Write(new byte[24]);     // creation, access and write times
                writer.Write(0);                // file size
                writer.Write(0);                // icon index
                writer.Write(1);                // SW_SHOWNORMAL
                writer.Write(new byte[12]);     // hot key, reserved

                // LinkInfo: VolumeID of a fixed drive without label, LocalBasePath, empty CommonPathSuffix
                writer.Write(suffixOffset + 1);
                writer.Write(LinkInfoHeaderSize);
                writer.Write(1);                // VolumeIDAndLocalBasePath
                writer.Write(LinkInfoHeaderSize);
                writer.Write(LinkInfoHeaderSize + VolumeIdSize);
                writer.Write(0);
                writer.Write(suffixOffset);
                writer.Write(VolumeIdSize);
                writer.Write(3);                // DRIVE_FIXED
                writer.Write(0);
                writer.Write(0x10);
                writer.Write((byte)0);
                writer.Write(target);
                writer.Write((byte)0);
                writer.Write((byte)0);

                // StringData, then the terminal block
                WriteString(writer, WorkingDirectory);
                WriteString(writer, Arguments);
                writer.Write(0);
            }
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            writer.Write((ushort)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }
    }
}
