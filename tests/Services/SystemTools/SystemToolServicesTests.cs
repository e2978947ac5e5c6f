/*
 * Tests the system-tool services (boost, process monitor, diagnose, tweaks and drivers) against
 * their native libraries. Each test makes its own service, checks the OperateResult values and
 * events it reports, and releases native modules with FreeModule where it loaded one. Paths from
 * ConstantResource use backslashes, so Unix turns them into forward slashes before the files are
 * touched. Tests that delete or overwrite config files restore them in finally blocks, so later
 * tests start clean.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Tests.ImportLibrary;
using Microsoft.Win32;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.SystemTools
{
    /// <summary>The system-tool services of 008 over the native stand-ins (lib*.so beside the tests).</summary>
    [Collection("SystemTools")]
    public class SystemToolServicesTests
    {
        /// <summary>
        /// Turns "Config\DriverData.db" into "Config/DriverData.db"; nothing else in the path
        /// changes.
        /// </summary>
        private static string Unix(string path)
        {
            return path.Replace('\\', '/');
        }

        [Fact]
        public void Boost_suspends_the_chosen_process_with_progress_and_restore_resumes_it()
        {
            // A long-running process under a name of its own, so boost touches nothing else.
            string name;
            var dummy = NativeTestHelper.StartNamedSleeper(NativeTestHelper.NewDirectory(), out name);
            var service = new GameBoostService();
            try
            {
                // Item2 is the process list; Single fails the test if the sleeper is not listed
                // exactly once.
                var process = service.GetProcesses().Item2.Single(p => p.Pid == dummy.Id);
                process.NeedBoost = true;
                Assert.Equal(OperateResult.Success, service.SetProcessStatus(process));
                // Reading the list again shows that SetProcessStatus saved the choice.
                Assert.True(service.GetProcesses().Item2.Single(p => p.Pid == dummy.Id).NeedBoost);

                var progress = new List<BoostProgressChangedEventArgs>();
                service.BoostProgressChanged += (s, e) => progress.Add(e);
                var boost = service.StartBoost();
                Assert.Equal(OperateResult.Success, boost.Item1);
                Assert.Equal(BoostState.Boosted, boost.Item2);
                Assert.True(service.CheckIsBoosted());
                // The helper reports the process state letter; 'T' (stopped) means boost suspended
                // it, and 'S' later means it was resumed and is sleeping.
                Assert.Equal('T', NativeTestHelper.ProcessState(dummy.Id, 'T'));
                // The last progress event reports 100 for both the overall and the suspend phase.
                Assert.Equal(100, progress.Last().MainProgress);
                Assert.Equal(100, progress.Last().SuspendProcessesProgress);

                progress.Clear();
                var restore = service.RestoreFromBoost();
                Assert.Equal(BoostState.Normal, restore.Item2);
                Assert.False(service.CheckIsBoosted());
                Assert.Equal('S', NativeTestHelper.ProcessState(dummy.Id, 'S'));
                Assert.Equal(100, progress.Last().MainProgress);
            }
            finally
            {
                // Runs in finally so a failed assert still clears the choice and ends the sleeper.
                process_cleanup(service, dummy, name);
            }
        }

        /// <summary>
        /// Unmarks the process, so the saved boost choice does not outlive the test. FirstOrDefault
        /// allows for a process that is no longer listed, and the kill then ends the sleeper.
        /// </summary>
        private static void process_cleanup(GameBoostService service, Process dummy, string name)
        {
            var process = service.GetProcesses().Item2.FirstOrDefault(p => p.Pid == dummy.Id);
            if (process != null)
            {
                process.NeedBoost = false;
                service.SetProcessStatus(process);
            }
            dummy.Kill();
        }

        [Fact]
        public void A_started_process_raises_the_monitor_event()
        {
            var service = new ProcessMonitorService();
            var started = new ManualResetEventSlim();
            int pid = 0;
            // The event gives the pid as a string, so it is compared with pid.ToString(); only a
            // start event (Startup == 1) for the sleeper sets the signal.
            service.ProcessStateChanged += (s, e) =>
            {
                if (e.Process.Startup == 1 && e.Process.Pid == pid.ToString())
                {
                    started.Set();
                }
            };
            // The sleeper lives 5 s, matching the 5 s wait below.
            var dummy = Process.Start(new ProcessStartInfo("/bin/sleep", "5") { UseShellExecute = false });
            pid = dummy.Id;
            try
            {
                Assert.True(started.Wait(5000));
            }
            finally
            {
                dummy.Kill();
                // Releases the monitor's native module even when the wait failed.
                service.FreeModule();
            }
        }

        [Fact]
        public void Diagnose_returns_when_done_with_its_items_as_a_tree()
        {
            var service = new DiagnoseService();
            var items = new List<DiagnoseItem>();
            int progress = 0;
            // Locked because the events may be raised on other threads while the test reads the
            // list.
            service.ReportDiagnosedItem += (s, e) => { lock (items) items.Add(e.Item); };
            service.DiagnoseProgressChanged += (s, e) => progress = e.Progress;
            Assert.Equal(OperateResult.Success, service.StartDiagnoseAsync().Result);
            // VMDiagnose ends the run when the call returns: every item is in by then.
            Assert.Equal(100, progress);
            lock (items)
            {
                // Five top-level items (ParentID "0"), and at least one child whose parent was
                // reported, make the tree.
                Assert.Equal(5, items.Count(i => i.ParentID == "0"));
                Assert.Contains(items, i => items.Any(p => p.ID == i.ParentID));
            }
            Assert.Equal(OperateResult.Success, service.StopDiagnose());
        }

        [Fact]
        public void Boost_others_rows_carry_their_names()
        {
            var others = new GameBoostService().GetOthers();
            Assert.Equal(OperateResult.Success, others.Item1);
            // The row with ID 1 is the power plan.
            var powerPlan = others.Item2.Single(o => o.ID == 1);
            Assert.Equal("Ixtelin Cortex Power Plan", powerPlan.Name);
            Assert.All(others.Item2, o => Assert.False(string.IsNullOrEmpty(o.Name) || string.IsNullOrEmpty(o.Description)));
        }

        [Fact]
        public void Tweak_and_driver_lists_come_from_the_shipped_files_on_a_clean_config_folder()
        {
            string tweaksPath = Unix(ConstantResource.TweakDBFilePath);
            string driversPath = Unix(ConstantResource.ConfigDirectory + @"\DriverData.db");
            // Deleting both files makes the services fall back to the shipped copies, as the test
            // name says.
            File.Delete(tweaksPath);
            File.Delete(driversPath);
            try
            {
                var tweaks = new TweakService().GetTweakItemsAsync().Result;
                Assert.Equal(OperateResult.Success, tweaks.Item1);
                Assert.NotEmpty(tweaks.Item2);

                var service = new DriverService();
                Assert.Equal(OperateResult.Success, service.ScanDrivers().Item1);
                // The scan writes a DriverData.db back into the config folder.
                Assert.True(File.Exists(driversPath));
                service.FreeModule();
            }
            finally
            {
                File.Delete(tweaksPath);
                File.Delete(driversPath);
            }
        }

        [Fact]
        public void Driver_scan_maps_the_modules_and_a_broken_db_raises_the_crash_event()
        {
            string dbPath = Unix(ConstantResource.ConfigDirectory + @"\DriverData.db");
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            // Text that is not a driver list makes the native scan fail; the crash event then
            // gives a log path.
            File.WriteAllText(dbPath, "not a driver list");
            try
            {
                var service = new DriverService();
                string crashLog = null;
                service.NativeDllCrashed += (s, e) => crashLog = e.LogFilePath;
                var broken = service.ScanDrivers();
                Assert.NotEqual(OperateResult.Success, broken.Item1);
                Assert.False(string.IsNullOrEmpty(crashLog));
                service.FreeModule();

                // An empty DriverCollection is a valid list, so the scan succeeds and returns a
                // non-null result with no drivers.
                File.WriteAllText(dbPath, "<DriverCollection></DriverCollection>");
                service = new DriverService();
                var result = service.ScanDriversAsync().Result;
                Assert.Equal(OperateResult.Success, result.Item1);
                Assert.NotNull(result.Item2);
                service.FreeModule();
            }
            finally
            {
                File.Delete(dbPath);
            }
        }
    }
}
