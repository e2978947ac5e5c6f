/*
 * Gathers machine facts on Windows through the registry, WMI and a kernel32 call, and elsewhere
 * from /proc and /sys files and the .NET drive and network APIs. GetHardwareInformationAsync does
 * the gathering on a thread-pool task and relies on the internal static helpers of
 * HardwareService, so both classes share one probing path per platform. HardwareService reads its
 * device list once in its constructor and serves both of its arrays from that snapshot, which
 * keeps their order aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Ixtelin.Evnelia.Services
{
    /// <summary>
    ///     The machine's system and hardware facts that the usage records and the diagnose report hold.
    ///     RAM and disk sizes are in GB.
    /// </summary>
    public class HardwareInformation
    {
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string MacAddress { get; set; }
        public double TotalRAM { get; set; }
        public string CPUName { get; set; }
        public int PhysicalCPUCount { get; set; }
        public string GraphicCardName { get; set; }
        public int GraphicCardCount { get; set; }
        public long PrimaryDisplayResolutionWidth { get; set; }
        public long PrimaryDisplayResolutionHeight { get; set; }
        public long VirtualDisplayResolutionWidth { get; set; }
        public long VirtualDisplayResolutionHeight { get; set; }
        public double FreeHardDriveSpace { get; set; }
        public double TotalHardDriveSpace { get; set; }

        /// <summary>
        /// Binary gigabyte: 1073741824 bytes.
        /// </summary>
        private const double GB = 1024.0 * 1024.0 * 1024.0;

        public static Task<HardwareInformation> GetHardwareInformationAsync()
        {
            return Task.Run(() =>
            {
                // PhysicalCPUCount is filled from Environment.ProcessorCount, the logical
                // processor count that the runtime reports.
                var info = new HardwareInformation
                {
                    OSName = IsWindows ? "Windows" : Environment.OSVersion.Platform.ToString(),
                    OSVersion = Environment.OSVersion.Version.ToString(),
                    MacAddress = Ixtelin.Emily.Common.SystemInfo.GetMachineID().MacAddress,
                    TotalRAM = Math.Round(HardwareService.GetTotalMemory() / GB, 2),
                    CPUName = HardwareService.GetCpuName(),
                    PhysicalCPUCount = Environment.ProcessorCount
                };
                string[] graphicCards = HardwareService.GetGraphicCards();
                // With no card found, the name is empty and the count is 0.
                info.GraphicCardName = graphicCards.FirstOrDefault() ?? string.Empty;
                info.GraphicCardCount = graphicCards.Length;
                // The display sizes come from WPF SystemParameters; any failure is logged and
                // leaves all four sizes at 0 instead of failing the whole result.
                try
                {
                    info.ReadDisplays();
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog("[HardwareInformation] no display information: " + ex.Message);
                }
                // The probed drive is the root of the system directory on Windows, such as C:\,
                // and / elsewhere; if it is not ready, both disk sizes stay 0.
                DriveInfo systemDrive = new DriveInfo(Path.GetPathRoot(IsWindows ? Environment.SystemDirectory : "/"));
                if (systemDrive.IsReady)
                {
                    // Example: 53687091200 free bytes divide to exactly 50 GB, and 1610612736
                    // bytes give 1.5.
                    info.FreeHardDriveSpace = Math.Round(systemDrive.AvailableFreeSpace / GB, 2);
                    info.TotalHardDriveSpace = Math.Round(systemDrive.TotalSize / GB, 2);
                }
                return info;
            });
        }

        private void ReadDisplays()
        {
            // The values are WPF device-independent units cast to long, so any fraction is
            // dropped.
            PrimaryDisplayResolutionWidth = (long)global::System.Windows.SystemParameters.PrimaryScreenWidth;
            PrimaryDisplayResolutionHeight = (long)global::System.Windows.SystemParameters.PrimaryScreenHeight;
            VirtualDisplayResolutionWidth = (long)global::System.Windows.SystemParameters.VirtualScreenWidth;
            VirtualDisplayResolutionHeight = (long)global::System.Windows.SystemParameters.VirtualScreenHeight;
        }

        internal static bool IsWindows
        {
            // Win32NT covers the current Windows versions; every other platform takes the
            // non-Windows paths of the probes.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }

    /// <summary>
    ///     The machine's devices, for the crash report: GetDevicesInformation()[i] is a device of type GetDeviceTypeList()[i].
    /// </summary>
    public class HardwareService
    {
        /// <summary>
        /// Pairs of a device type (key) and a description (value), in the order they were read.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _devices;

        public HardwareService()
        {
            _devices = ReadDevices();
        }

        public string[] GetDevicesInformation()
        {
            return _devices.Select(d => d.Value).ToArray();
        }

        public string[] GetDeviceTypeList()
        {
            return _devices.Select(d => d.Key).ToArray();
        }

        private static List<KeyValuePair<string, string>> ReadDevices()
        {
            var devices = new List<KeyValuePair<string, string>>();
            if (HardwareInformation.IsWindows)
            {
                // One pair per PnP entity: the PNPClass, or Other when it is null, and the Name,
                // or an empty string when it is null.
                foreach (ManagementObject device in Query("SELECT Name, PNPClass FROM Win32_PnPEntity"))
                {
                    devices.Add(new KeyValuePair<string, string>(device["PNPClass"] as string ?? "Other", device["Name"] as string ?? string.Empty));
                }
                return devices;
            }
            // Outside Windows the list is built from four sources in a fixed order: the CPU, each
            // graphic card, each fixed drive by its mount name, and each non-loopback network
            // interface by its description.
            devices.Add(new KeyValuePair<string, string>("Processor", GetCpuName()));
            devices.AddRange(GetGraphicCards().Select(g => new KeyValuePair<string, string>("Display", g)));
            devices.AddRange(DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed)
                .Select(d => new KeyValuePair<string, string>("DiskDrive", d.Name)));
            devices.AddRange(NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => new KeyValuePair<string, string>("Net", n.Description)));
            return devices;
        }

        internal static string GetCpuName()
        {
            if (HardwareInformation.IsWindows)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                {
                    // Reads the processor name that Windows records for CPU 0, trimmed of
                    // surrounding spaces.
                    return (key == null ? null : key.GetValue("ProcessorNameString") as string ?? string.Empty).Trim();
                }
            }
            // In /proc/cpuinfo the first model name line, which belongs to the first core, is
            // used.
            return ProcValue("/proc/cpuinfo", "model name") ?? string.Empty;
        }

        internal static string[] GetGraphicCards()
        {
            if (HardwareInformation.IsWindows)
            {
                // One entry per video controller, with an empty string where its Name is null.
                return Query("SELECT Name FROM Win32_VideoController").Cast<ManagementObject>().Select(v => v["Name"] as string ?? string.Empty).ToArray();
            }
            const string drm = "/sys/class/drm";
            if (!Directory.Exists(drm))
            {
                return new string[0];
            }
            // The card? pattern matches exactly one character after card, such as card0, and skips
            // connector folders such as card0-HDMI-A-1; each card is named by its PCI_ID from
            // uevent, or by its folder name when that line is absent.
            return Directory.GetDirectories(drm, "card?").Select(c => ProcValue(Path.Combine(c, "device", "uevent"), "PCI_ID") ?? Path.GetFileName(c)).ToArray();
        }

        internal static double GetTotalMemory()
        {
            if (HardwareInformation.IsWindows)
            {
                // dwLength must hold the struct size before the call; when the call fails, the
                // total is 0.
                var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
                return GlobalMemoryStatusEx(ref status) ? status.ullTotalPhys : 0;
            }
            string memTotal = ProcValue("/proc/meminfo", "MemTotal");
            double kb;
            // Example: a MemTotal line of 16000000 kB gives the value 16000000 kB, whose first
            // word times 1024 is 16384000000 bytes; GetHardwareInformationAsync shows that as
            // 15.26 GB. An unparsable value yields 0.
            return memTotal != null && double.TryParse(memTotal.Split(' ')[0], out kb) ? kb * 1024 : 0;
        }

        private static ManagementObjectCollection Query(string wql)
        {
            using (var searcher = new ManagementObjectSearcher(wql))
            {
                return searcher.Get();
            }
        }

        /// <summary>
        ///     The value of the first "key: value" or "key=value" line of a text file, or null.
        /// </summary>
        private static string ProcValue(string path, string key)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            foreach (string line in File.ReadLines(path))
            {
                // The first ':' or '=' splits key from value, so in PCI_ID=XXXX:YYYY the '=' comes
                // first and the colon stays in the value.
                int separator = line.IndexOfAny(new[] { ':', '=' });
                // A separator at index 0 is skipped; keys must match exactly after trimming, and
                // the first matching line wins.
                if (separator > 0 && line.Substring(0, separator).Trim() == key)
                {
                    return line.Substring(separator + 1).Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// The field order and sizes follow the native MEMORYSTATUSEX layout, which
        /// GlobalMemoryStatusEx fills in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);
    }
}
