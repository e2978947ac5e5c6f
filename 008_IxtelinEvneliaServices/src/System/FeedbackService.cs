/*
 * Writes a system and device report and a copy of the program's log to the temp folder, and
 * returns the paths it managed to write. The two parts are guarded separately: a failure in one is
 * logged and leaves the other in place. The list therefore holds zero, one or two paths, and when
 * only the log copy succeeds it sits at index 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ixtelin.Evnelia.Services.Exceptions;

namespace Ixtelin.Evnelia.Services.System
{
    /// <summary>
    /// The files that go with a feedback or crash report: [0] the machine's system and device information,
    /// [1] a copy of the program's log (the debug information the exception window shows).
    /// </summary>
    public static class FeedbackService
    {
        public static List<string> GenerateSupplementalFiles()
        {
            var files = new List<string>();
            string tempPath = Path.GetTempPath();

            try
            {
                var systemInfo = new StringBuilder();
                var deviceInfo = new StringBuilder();
                var exceptionService = new ExceptionService();
                try
                {
                    exceptionService.GetSystemInfo(ref systemInfo);
                }
                catch (Exception ex)
                {
                    // Whatever GetSystemInfo already appended stays, followed by the OS version
                    // and the error text, so the file is still written.
                    systemInfo.AppendLine("====System Info====").AppendLine(Environment.OSVersion.ToString()).AppendLine(ex.Message);
                }
                try
                {
                    exceptionService.GetDeviceInfo(ref deviceInfo);
                }
                catch (Exception ex)
                {
                    deviceInfo.AppendLine(ex.Message);
                }
                string systemInfoPath = Path.Combine(tempPath, "cortex_system_info.txt");
                // The fixed file name is overwritten on every call; the device part follows after
                // one blank line.
                File.WriteAllText(systemInfoPath, systemInfo.AppendLine().Append(deviceInfo).ToString(), Encoding.UTF8);
                files.Add(systemInfoPath);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("FeedbackService write system info failed.\r\n" + ex, null, true);
            }

            try
            {
                string logPath = ConstantResource.LoggingFilePath;
                if (File.Exists(logPath))
                {
                    // The logger keeps the file open: read it shared.
                    string logCopyPath = Path.Combine(tempPath, Path.GetFileName(logPath));
                    // FileShare.ReadWrite lets the open succeed while another writer holds the
                    // file; FileMode.Create on the copy replaces any earlier copy of the same
                    // name.
                    using (var source = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var target = new FileStream(logCopyPath, FileMode.Create, FileAccess.Write))
                    {
                        source.CopyTo(target);
                    }
                    files.Add(logCopyPath);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog("FeedbackService copy log failed.\r\n" + ex, null, true);
            }
            return files;
        }
    }
}
