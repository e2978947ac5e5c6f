/*
 * Runs a full diagnosis through DiagnoseController and checks the reported items. The report
 * callback queues each item, and the progress callback keeps the latest percentage. After waiting
 * for progress to reach 100, the test expects every item's parent to be the root marker "0" or an
 * item reported earlier, five root items, a CPU name and a positive RAM total. After FreeModule,
 * starting again must answer IsNotinitialized. The final KeepAlive calls keep both delegates
 * reachable until the end of the test.
 */
using System.Collections.Concurrent;
using System.Linq;
using Ixtelin.Evnelia.ImportLibrary;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    public class DiagnoseTests
    {
        [Fact]
        public void DiagnoseReportsTheMachineAsATree()
        {
            // A concurrent queue, because the items may be reported from another thread than the
            // test's.
            var items = new ConcurrentQueue<(string Id, string LangCode, string Value, string ParentId)>();
            int progress = 0;
            ReportDiagnoseItemCallback report = (id, langCode, value, parentId) => items.Enqueue((id, langCode, value, parentId));
            ProgressChangedCallback progressChanged = p => progress = p;
            NativeDllCrashedCallback crashed = path => { };
            var controller = new DiagnoseController();
            Assert.Equal(NativeOperateResult.Success, controller.InitModule(crashed, progressChanged));

            Assert.Equal(NativeOperateResult.Success, controller.StartDiagnose(report));
            // Waits up to 10 seconds, polling every 50 ms, for the progress callback to report
            // 100.
            Assert.True(NativeTestHelper.WaitFor(() => progress == 100));
            Assert.Equal(NativeOperateResult.Success, controller.StopDiagnose());

            var list = items.ToList();
            var ids = list.Select(i => i.Id).ToList();
            // Compares the first positions in the list of ids, so a parent must appear before its
            // child.
            Assert.All(list, i => Assert.True(i.ParentId == "0" || ids.IndexOf(i.ParentId) < ids.IndexOf(i.Id)));
            Assert.Equal(5, list.Count(i => i.ParentId == "0"));
            Assert.False(string.IsNullOrEmpty(list.Single(i => i.LangCode == "Diagnose_CPUName").Value));
            Assert.True(int.Parse(list.Single(i => i.LangCode == "Diagnose_TotalRAM").Value) > 0);
            Assert.Equal(NativeOperateResult.Success, controller.FreeModule());
            Assert.Equal(NativeOperateResult.IsNotinitialized, controller.StartDiagnose(report));
            System.GC.KeepAlive(progressChanged);
            System.GC.KeepAlive(crashed);
        }
    }
}
