using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    /// <summary>
    /// Scratch folders, waiting and processes for the tests of the native modules.
    /// </summary>
    internal static class NativeTestHelper
    {
        public static string NewDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "importlib-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Starts a copy of sleep under a name of its own, so that only this process answers to it.
        /// </summary>
        public static Process StartNamedSleeper(string dir, out string name)
        {
            name = "sleeper" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string path = Path.Combine(dir, name);
            File.Copy("/bin/sleep", path);
            Process.Start("chmod", "755 " + path).WaitForExit();
            var process = Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
            // Until the child has exec'd it still carries the parent's name, and a boost would not find it.
            string comm = name.Length > 15 ? name.Substring(0, 15) : name;
            for (int i = 0; i < 100 && File.ReadAllText("/proc/" + process.Id + "/comm").Trim() != comm; i++)
                System.Threading.Thread.Sleep(20);
            return process;
        }

        /// <summary>The process's state letter; waits up to two seconds for the awaited one, as signals land asynchronously.</summary>
        public static char ProcessState(int pid, char awaited = '\0')
        {
            char state = '\0';
            for (int i = 0; i < 40 && state != awaited; i++)
            {
                if (i > 0) System.Threading.Thread.Sleep(50);
                string stat = File.ReadAllText("/proc/" + pid + "/stat");
                state = stat[stat.LastIndexOf(')') + 2];
                if (awaited == '\0') break;
            }
            return state;
        }
    }
}
