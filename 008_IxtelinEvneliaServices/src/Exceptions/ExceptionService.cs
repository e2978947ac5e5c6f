/*
 * Collects diagnostic text about the running machine and process into a caller-supplied
 * StringBuilder, one section per method, each starting with a ==== header. GetSystemInfo clears
 * the builder before writing, so it must come first when sections are combined. Every other method
 * only appends, leaving earlier content intact. Data comes from Environment, Process, a
 * HardwareService instance and native calls through the ImportLibrary alias. The sections share no
 * state, and the only helper, ConvertBytes, scales the memory byte counts.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using ImportLibraryApi = Ixtelin.Evnelia.ImportLibrary;

namespace Ixtelin.Evnelia.Services.Exceptions
{
    public sealed class ExceptionService : IExceptionService
    {
        /// <summary>
        /// Divides the decimal text b by 1024 raised to iteration and rounds to one decimal place,
        /// with halves going away from zero. With iteration 3 the divisor is 1073741824, so
        /// 8500000000 bytes gives 7.916… and prints as 7.9. With iteration 0 the divisor stays 1.
        /// </summary>
        private decimal ConvertBytes(string b, int iteration)
        {
            long val1 = 1;
            for(int i=0;i<iteration;i++)
            {
                val1 *= 1024;
            }
            return Math.Round(Convert.ToDecimal(b) / Convert.ToDecimal(val1), 1, MidpointRounding.AwayFromZero);
        }

        public void GetSystemInfo(ref StringBuilder sysInfo)
        {
            // Clearing discards anything the caller had already put in the builder, which is why
            // this section has to be written before the others.
            sysInfo.Clear();
            OperatingSystem osInfo = Environment.OSVersion;
            sysInfo.Append("====System Info====\r\n");
            //Platform
            sysInfo.Append("Operation System Version:");

            // Only the Win32Windows and Win32NT platforms get a name, and any other platform or
            // unmatched version writes none. The bitness suffix and the raw OSVersion text are
            // still added, so the line always carries the version.
            switch (osInfo.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        switch (osInfo.Version.Minor)
                        {
                            case 0:
                                sysInfo.Append("Windows 95");
                                break;
                            case 10:
                                if (osInfo.Version.Build == 2222)
                                    sysInfo.Append("Windows 98 Second Edition");
                                else
                                    sysInfo.Append("Windows 98");
                                break;
                            case 90:
                                sysInfo.Append("Windows ME");
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                case PlatformID.Win32NT:
                    {
                        switch (osInfo.Version.Major)
                        {
                            case 3:
                                sysInfo.Append("Windows NT 3.51");
                                break;
                            case 4:
                                sysInfo.Append("Windows NT 4.0");
                                break;
                            case 5:
                                if (osInfo.Version.Minor == 0)
                                    sysInfo.Append("Windows 2000");
                                else
                                    sysInfo.Append("Windows XP");
                                break;
                            // Major version 6 covers several releases. Only minors 1 and 2 are
                            // named, and other minors append nothing here.
                            case 6:
                                switch (osInfo.Version.Minor)
                                {
                                    case 1:
                                        sysInfo.Append("Windows7");
                                        break;
                                    case 2:
                                        sysInfo.Append("Windows8");
                                        break;
                                }

                                break;
                            default:
                                break;
                        }
                        break;
                    }
            }

            if (Environment.Is64BitOperatingSystem)
                sysInfo.Append(" 64bit");

            sysInfo.Append("(" + Environment.OSVersion.ToString() + ")\r\n");
            sysInfo.Append("DOT NET Version:" + Environment.Version.ToString() + "\r\n");
            sysInfo.Append("Machine Name:" + Environment.MachineName + "\r\n");
            sysInfo.Append("User Name:" + Environment.UserName + "\r\n");
            sysInfo.Append("Processor Count:" + Environment.ProcessorCount + "\r\n");

            //Memory
            ImportLibraryApi.MEMORYSTATUSEX memoryInfo = new ImportLibraryApi.MEMORYSTATUSEX();
            // GlobalMemoryStatusEx expects dwLength to hold the structure size before the call, so
            // it is set from the marshalled size first.
            memoryInfo.dwLength = (uint)Marshal.SizeOf(memoryInfo);
            ImportLibraryApi.WinApi.GlobalMemoryStatusEx(ref memoryInfo);

            sysInfo.Append(memoryInfo.dwMemoryLoad.ToString() + "% of the memory is being used \r\n");
            // Each memory line turns the unsigned byte count into text and passes iteration 3, so
            // the value is shown in gigabytes.
            sysInfo.Append("Physical memory total :" + ConvertBytes(memoryInfo.ullTotalPhys.ToString(), 3) + "GB\r\n");
            sysInfo.Append("Available physical memory :" + ConvertBytes(memoryInfo.ullAvailPhys.ToString(), 3) + "GB\r\n");
            sysInfo.Append("Total size of the swap file" + ConvertBytes(memoryInfo.ullTotalPageFile.ToString(), 3) + "GB\r\n");
            sysInfo.Append("Can still swap file size :" + ConvertBytes(memoryInfo.ullAvailPageFile.ToString(), 3) + "GB\r\n");
            sysInfo.Append("Total virtual memory :" + ConvertBytes(memoryInfo.ullTotalVirtual.ToString(), 3) + "GB\r\n");
            sysInfo.Append("Unused virtual memory :" + ConvertBytes(memoryInfo.ullAvailVirtual.ToString(), 3) + "GB\r\n");
            sysInfo.Append("Available Extended Virtual memory :" + ConvertBytes(memoryInfo.ullAvailExtendedVirtual.ToString(), 3) + "GB\r\n");
        }

        public void GetModulesInfo(ref StringBuilder modulesInfo)
        {
            Process curProcess = Process.GetCurrentProcess();
            modulesInfo.Append("\r\n\r\n====Modules Info====");
            // Writes one line per module loaded into the current process: the module name, then
            // its full path in angle brackets.
            foreach (ProcessModule curModule in curProcess.Modules)
            {
                modulesInfo.Append("\r\n" + curModule.ModuleName + " <" + curModule.FileName + ">");
            }
        }

        public void GetThreadsInfo(ref StringBuilder threadsInfo)
        {
            Process curProcess = Process.GetCurrentProcess();
            threadsInfo.Append("\r\n\r\n====Threads Info====");
            // Each thread of the current process gives one line with its ID, start time, state and
            // priority, in the order the Threads collection returns them.
            foreach (ProcessThread curThread in curProcess.Threads)
            {
                threadsInfo.Append("\r\n"
                    + "ID:" + curThread.Id.ToString()
                    + " StartTime:" + curThread.StartTime.ToString()
                    + " State:" + curThread.ThreadState.ToString()
                    + " PriorityLevel:" + curThread.PriorityLevel.ToString());
            }
        }

        public void GetProcessesInfo(ref StringBuilder processesInfo)
        {
            processesInfo.Append("\r\n\r\n====Processes Info====");
            Process[] processList = Process.GetProcesses();
            foreach (Process curProcess in processList)
            {
                // The whole line is built by concatenation before Append runs. If a property such
                // as StartTime or PriorityClass throws for a process, the catch drops that process
                // entirely rather than leaving half a line.
                try
                {
                    processesInfo.Append("\r\n"
                    + "ID:" + curProcess.Id.ToString()
                    + "Name:[" + curProcess.ProcessName + "]"
                    + " StartTime:" + curProcess.StartTime.ToString()
                    + " PriorityLevel:" + curProcess.PriorityClass.ToString());
                }
                catch
                {

                }
            }
        }

        public void GetDeviceInfo(ref StringBuilder deviceInfo)
        {
            deviceInfo.Append("\r\n====Device Info====");
            HardwareService hardwareService = new HardwareService();
            string[] deviceInfoList = hardwareService.GetDevicesInformation();
            string[] deviceTypeList = hardwareService.GetDeviceTypeList();

            // Groups device descriptions by type, pairing the two arrays by index, so
            // deviceTypeList must be at least as long as deviceInfoList.
            Dictionary<String, String> temp = new Dictionary<string, string>();

            int count = deviceInfoList.Length;
            // Every key is first seeded with an empty string because the += below reads the
            // existing value and would throw on a missing key.
            for (int i = 0; i < count; i++)
            {
                temp[deviceTypeList[i]] = "";
            }

            for (int i = 0; i < count; i++)
            {
                temp[deviceTypeList[i]] += "  -" + deviceInfoList[i] + "\r\n";
            }
            // For types Disk, Disk, USB and descriptions A, B, C, the output is a +Disk heading
            // with lines -A and -B, then a +USB heading with -C.
            foreach (KeyValuePair<string, string> pair in temp)
            {
                deviceInfo.Append("\r\n+" + pair.Key + "\r\n" + pair.Value);
            }
        }

        public void GetRegisterInfo(ref StringBuilder registersInfo)
        {
            registersInfo.Append("\r\n\r\n====Registers Info====");
            int eax = 0, ebx = 0, ecx = 0, edx = 0, esi = 0, edi = 0, esp = 0, ebp = 0;
            // The values come back through the ref parameters, which all start at zero.
            ImportLibraryApi.WinApi.GetRegistersInfo(ref eax, ref ebx, ref ecx, ref edx, ref esi, ref edi, ref esp, ref ebp);
            // Convert.ToString with base 16 prints lowercase hex without leading zeros and uses
            // two's complement for negatives, so 255 becomes ff and -1 becomes ffffffff.
            registersInfo.Append("\r\neax = " + Convert.ToString(eax, 16));
            registersInfo.Append("\r\nebx = " + Convert.ToString(ebx, 16));
            registersInfo.Append("\r\necx = " + Convert.ToString(ecx, 16));
            registersInfo.Append("\r\nedx = " + Convert.ToString(edx, 16));

            registersInfo.Append("\r\nesi = " + Convert.ToString(esi, 16));
            registersInfo.Append("\r\nedi = " + Convert.ToString(edi, 16));
            registersInfo.Append("\r\nesp = " + Convert.ToString(esp, 16));
            registersInfo.Append("\r\nebp = " + Convert.ToString(ebp, 16));
        }
    }
}
