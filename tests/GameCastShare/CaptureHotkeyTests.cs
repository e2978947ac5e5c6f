/*
 * Checks that VMCapture refuses a screenshot hotkey already taken for recording, reporting
 * "Occupy" through its indexer and leaving the saved key alone, then accepts a free key, clears
 * the error and writes it to the config file.
 */
using System.IO;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.ViewModel.GameCast;
using Xunit;

namespace Ixtelin.Evnelia.Tests.GameCastShare
{
    public class CaptureHotkeyTests
    {
        [Fact]
        public void ScreenshotHotkeyHeldByRecordingIsRefusedAndAFreeOneIsKept()
        {
            // A fresh random folder that does not exist yet, so the File.Exists check proves the
            // config was written by this test.
            FPSConfigManager.ConfigPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "config.json");
            Assert.True(FPSService.Instance.SetHotkey("3+65", HotkeyType.RecordingSwitch, false, false, false));
            var vm = new VMCapture(false);

            vm.TakeShotKey = "3+65";
            Assert.Equal("Occupy", vm["TakeShotKey"]);
            Assert.NotEqual("3+65", FPSConfigManager.AllConfig.CaptureConfig.ScreenshotConfig.Hotkey);

            vm.TakeShotKey = "3+59";
            Assert.Equal(string.Empty, vm["TakeShotKey"]);
            Assert.Equal("3+59", FPSConfigManager.AllConfig.CaptureConfig.ScreenshotConfig.Hotkey);
            Assert.True(File.Exists(FPSConfigManager.ConfigPath));
        }
    }
}
