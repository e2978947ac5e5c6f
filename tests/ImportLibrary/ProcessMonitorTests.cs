/*
 * Starts ProcessMonitorController with a callback that queues each pid, path and startup flag. A
 * second Start while it runs answers Busy. The test launches sleep, waits for a startup event with
 * its pid whose path ends in /sleep, kills it and waits for an end event. Stop runs in finally,
 * and KeepAlive keeps both delegates reachable until the monitor has stopped.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using Ixtelin.Evnelia.ImportLibrary;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    public class ProcessMonitorTests
    {
        [Fact]
        public void MonitorSeesAProcessStartAndEnd()
        {
            var events = new ConcurrentQueue<(int Pid, string Path, int Startup)>();
            ProcessStateChangedCallback callback = (pid, path, startup) => events.Enqueue((pid, path, startup));
            NativeDllCrashedCallback crashed = path => { };
            var controller = new ProcessMonitorController();
            Assert.Equal(NativeOperateResult.Success, controller.InitModule(crashed));
            Assert.Equal(NativeOperateResult.Success, controller.Start(callback));
            try
            {
                Assert.Equal(NativeOperateResult.Busy, controller.Start(callback));
                // Events are matched by pid, because other processes on the machine are reported
                // too.
                var game = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false });
                Assert.True(NativeTestHelper.WaitFor(() => events.Any(e => e.Pid == game.Id && e.Startup == 1)));
                Assert.EndsWith("/sleep", events.First(e => e.Pid == game.Id).Path);

                game.Kill();
                // Waits for the exit before polling, so the end event has had a chance to occur.
                game.WaitForExit();
                Assert.True(NativeTestHelper.WaitFor(() => events.Any(e => e.Pid == game.Id && e.Startup == 0)));
            }
            finally
            {
                // Stop must succeed even when an assertion above failed.
                Assert.Equal(NativeOperateResult.Success, controller.Stop());
            }
            System.GC.KeepAlive(callback);
            System.GC.KeepAlive(crashed);
        }
    }
}
