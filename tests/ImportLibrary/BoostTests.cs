/*
 * Exercises BoostController against real processes. NativeTestHelper copies sleep under a unique
 * name in a scratch folder, and the tests read its state letter from /proc: T when the boost has
 * stopped it, S when it is sleeping again. The progress callback appends each report to a list as
 * an array of six ints. Each test restores and kills the sleeper in finally, so a failed assertion
 * does not leave a stopped process behind. The last test checks that calls on a released,
 * never-initialised controller answer IsNotinitialized.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixtelin.Evnelia.ImportLibrary;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    public class BoostTests
    {
        /// <summary>
        /// One entry per progress report, in the callback's argument order: main, freed, curOpt,
        /// totOpt, curSus, totSus.
        /// </summary>
        private readonly List<int[]> _progress = new List<int[]>();
        private readonly BoostProgressChangedCallback _progressCallback;
        private readonly NativeDllCrashedCallback _crashCallback = path => { };

        public BoostTests()
        {
            _progressCallback = (main, freed, curOpt, totOpt, curSus, totSus) => _progress.Add(new[] { main, freed, curOpt, totOpt, curSus, totSus });
        }

        [Fact]
        public void BoostStopsTheChosenProcessAndRestoreResumesIt()
        {
            string dir = NativeTestHelper.NewDirectory();
            var controller = new BoostController();
            Assert.Equal(NativeOperateResult.Success, controller.InitModule(dir, _progressCallback, _crashCallback));
            string name;
            using (var game = NativeTestHelper.StartNamedSleeper(dir, out name))
            {
                try
                {
                    // With the flags false, true the test expects this process to be stopped by
                    // the boost; the next test sets true, true, and there the process keeps
                    // running.
                    Assert.Equal(NativeOperateResult.Success, controller.SetProcessStatus(name, false, true));

                    var boost = controller.StartBoost();
                    Assert.Equal(NativeOperateResult.Success, boost.Item1);
                    Assert.Equal(NativeBoostState.Boosted, boost.Item2);
                    Assert.True(controller.CheckIsBoosted());
                    Assert.Equal('T', NativeTestHelper.ProcessState(game.Id, 'T'));
                    // Reads the last report's fields 0, 4 and 5: main at 100, with one process
                    // suspended out of one.
                    Assert.Equal(new[] { 100, 1, 1 }, new[] { _progress.Last()[0], _progress.Last()[4], _progress.Last()[5] });

                    var restore = controller.RestoreFromBoost();
                    Assert.Equal(NativeOperateResult.Success, restore.Item1);
                    Assert.Equal(NativeBoostState.Normal, restore.Item2);
                    Assert.False(controller.CheckIsBoosted());
                    Assert.Equal('S', NativeTestHelper.ProcessState(game.Id, 'S'));
                }
                finally
                {
                    // Runs again after a successful restore as well, so the sleeper is resumed
                    // whatever assertion failed.
                    controller.RestoreFromBoost();
                    game.Kill();
                }
            }
        }

        [Fact]
        public void ProcessListCarriesTheBoostFlagsAndABlacklistedProcessKeepsRunning()
        {
            string dir = NativeTestHelper.NewDirectory();
            var controller = new BoostController();
            controller.InitModule(dir, _progressCallback, _crashCallback);
            string name;
            using (var game = NativeTestHelper.StartNamedSleeper(dir, out name))
            {
                try
                {
                    // Both flags true; after the controller is initialised again, the list is
                    // expected to show NeedBoost and BlackList set for this process.
                    controller.SetProcessStatus(name, true, true);
                    Assert.Equal(NativeOperateResult.Success, controller.SetOtherStatus("1", true));

                    // The flags are kept in the user's config folder and read again at init.
                    controller.InitModule(dir, _progressCallback, _crashCallback);
                    var processes = controller.GetProcesses();
                    Assert.Equal(NativeOperateResult.Success, processes.Item1);
                    var entry = processes.Item2.Single(p => p.Pid == game.Id);
                    Assert.Equal(name, entry.Name);
                    // FilePath is the scratch folder joined with the name, because the sleeper was
                    // copied there.
                    Assert.Equal(Path.Combine(dir, name), entry.FilePath);
                    Assert.True(entry.NeedBoost);
                    Assert.True(entry.BlackList);
                    Assert.True(controller.GetOthers().Item2.Single(o => o.ID == 1).NeedBoost);
                    Assert.Equal(NativeOperateResult.Success, controller.GetServices().Item1);
                    // Item 1 is switched off again before boosting, so the boost only involves the
                    // process flags.
                    controller.SetOtherStatus("1", false);

                    // The boost still reaches Boosted, but the process was blacklisted, so a
                    // single read of its state must not show T.
                    Assert.Equal(NativeBoostState.Boosted, controller.StartBoost().Item2);
                    Assert.NotEqual('T', NativeTestHelper.ProcessState(game.Id));
                }
                finally
                {
                    controller.RestoreFromBoost();
                    game.Kill();
                }
            }
        }

        [Fact]
        public void CallsBeforeInitAnswerNotInitialised()
        {
            var controller = new BoostController();
            // ReleaseModel runs on a controller that was never initialised, and every later call
            // still answers IsNotinitialized.
            controller.ReleaseModel();

            Assert.Equal(NativeOperateResult.IsNotinitialized, controller.StartBoost().Item1);
            Assert.Equal(NativeBoostState.Invalid, controller.StartBoost().Item2);
            // The result list is expected to be null, not empty.
            var processes = controller.GetProcesses();
            Assert.Equal(NativeOperateResult.IsNotinitialized, processes.Item1);
            Assert.Null(processes.Item2);
        }
    }
}
