/*
 * Shares one local server, one temporary folder and one signed-in account among all test classes
 * of the SavesAndVR collection. xUnit builds the fixture once for the collection and disposes it
 * after the last test. The constructor starts the server and points the services' settings and the
 * storage library at it. It then creates and signs in a new account and clears VR state left in
 * the registry and the VR directory. NewFolder hands out fresh subfolders, all removed in Dispose.
 */
using System;
using System.IO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Storage;
using Ixtelin.Stubs.Servers;
using Xunit;
using ServiceSettings = Ixtelin.Evnelia.Services.Properties.Settings;

namespace Ixtelin.Evnelia.Tests.Services.SavesAndVR
{
    /// <summary>
    /// One stand-in server for the game-save, sweepstake, streaming and VR tests, the services' hosts pointed at it,
    /// and a user signed in on its sign-in stand-in.
    /// </summary>
    public class SavesAndVRFixture : IDisposable
    {
        public StubServer Server { get; private set; }
        public string Folder { get; private set; }
        public string Email { get; private set; }

        public SavesAndVRFixture()
        {
            Server = new StubServer().Start();
            Folder = Path.Combine(Path.GetTempPath(), "saves-vr-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);

            var settings = ServiceSettings.Default;
            settings["SweepstakeStateBaseUrl"] = Server.BaseAddress;
            // The enrol URL gets its own path segment, which the sweepstake test expects in the
            // enrol URI.
            settings["SweepstakeEnrollBaseUrl"] = Server.BaseAddress + "game-booster-sweepstake/";
            settings["IxtelinTVServer"] = Server.BaseAddress;
            settings["VRServerApiAddress"] = Server.BaseAddress;

            MainStorage.ServerAddress = Server.BaseAddress;
            MainStorage.LocalDirectory = Path.Combine(Folder, "storage");
            // A random e-mail makes each run create a new account, so CreateAccount never meets an
            // existing one.
            Email = "player" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            Assert.Equal(LoginStatus.Successful, MainStorage.Instance.CreateAccount(Email, "password1"));
            Assert.Equal(LoginStatus.Successful, MainStorage.Instance.Login(Email, "password1", false));
            // Services read the current account from this static, so it must match the signed-in
            // e-mail.
            ConstantResource.CurrentUserAccount = Email;

            // The VR libraries and installed products of earlier runs.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Ixtelin\IxtelinCortex\VR", false);
            if (Directory.Exists(ConstantResource.VRDirectory))
                Directory.Delete(ConstantResource.VRDirectory, true);
        }

        public string NewFolder()
        {
            var dir = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public void Dispose()
        {
            Server.Dispose();
            // Failures during cleanup are swallowed, so a file still held open does not fail the
            // collection.
            try { Directory.Delete(Folder, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Ties the collection name used by the test classes to this fixture.
    /// </summary>
    [CollectionDefinition("SavesAndVR")]
    public class SavesAndVRCollection : ICollectionFixture<SavesAndVRFixture>
    {
    }
}
