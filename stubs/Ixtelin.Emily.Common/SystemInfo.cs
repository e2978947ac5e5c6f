// Stand-in for the maker's common library (Ixtelin.Emily.Common), which no registry serves:
// reads the machine's identity (network address, system volume serial, OS installation id).
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Ixtelin.Emily.Common
{
    public class MachineID
    {
        public string MacAddress { get; set; }
        public string VolumeSerialNumber { get; set; }
        public string SystemOSId { get; set; }
    }

    public static class SystemInfo
    {
        public static MachineID GetMachineID()
        {
            return new MachineID
            {
                MacAddress = GetMacAddress(),
                VolumeSerialNumber = GetSystemVolumeSerial(),
                SystemOSId = GetOSId()
            };
        }

        private static string GetMacAddress()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .OrderBy(n => n.OperationalStatus == OperationalStatus.Up ? 0 : 1).ThenBy(n => n.Id, StringComparer.Ordinal)
                .FirstOrDefault();
            return nic == null ? string.Empty : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeName, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemName, int fileSystemNameSize);

        private static string GetSystemVolumeSerial()
        {
            // The volume serial is a Windows notion: elsewhere there is none to read.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return string.Empty;
            }
            string root = Path.GetPathRoot(Environment.SystemDirectory);
            uint serial, maxLength, flags;
            return GetVolumeInformation(root, null, 0, out serial, out maxLength, out flags, null, 0) ? serial.ToString("X8") : string.Empty;
        }

        private static string GetOSId()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                string id = key == null ? null : key.GetValue("ProductId") as string;
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }
            }
            return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : string.Empty;
        }
    }
}
