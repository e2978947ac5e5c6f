/*
 * Sets the FPS settings file through the K_FPS_CONFIG variable, then sets the hook, a position (2
 * is accepted, 4 is not) and a game. It reads the hook back, checks that the file exists and sets
 * the hook to 0 at the end.
 */
using System;
using System.IO;
using Ixtelin.Evnelia.ImportLibrary;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    public class FpsTests
    {
        [Fact]
        public void FpsSettingsAreKept()
        {
            string settings = Path.Combine(NativeTestHelper.NewDirectory(), "K_FPS.ini");
            Environment.SetEnvironmentVariable("K_FPS_CONFIG", settings);

            Assert.Equal(0, FPSController.SetHook(1));
            Assert.Equal(0, FPSController.SetFpsPos(2));
            Assert.NotEqual(0, FPSController.SetFpsPos(4));
            Assert.True(FPSController.AddGameName("Quake", "/usr/games"));

            Assert.Equal(1, FPSController.GetHook());
            Assert.True(File.Exists(settings));
            Assert.Equal(0, FPSController.SetHook(0));
            Assert.Equal(0, FPSController.GetHook());
        }
    }
}
