/*
 * Runs the game-save cloud service against Dropbox and OneDrive endpoints served by the shared
 * fixture's local server. One test uploads a save, reads it back and copies it to a second drive
 * by hand; the others drive the migration view model from log-in to finish, or through a failed
 * upload. The constructor points the drive library's default settings at the server, and those
 * settings are process-wide. Link saves a token, sets the client and returns a fresh service,
 * which must find the sign-in from the saved token alone. UploadFolder writes the zip and XML pair
 * that a game's upload folder holds.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.CloudDrive.InterfaceDefine;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.WPF.Library.Helper;
using Xunit;
using DriveSettings = Ixtelin.CloudDrive.Properties.Settings;

namespace Ixtelin.Evnelia.Tests.Services.SavesAndVR
{
    /// <summary>
    /// A game's saves backed up to a linked drive, read back (restore), and moved to a second drive, through the
    /// game-save cloud service against the drive stand-ins.
    /// </summary>
    [Collection("SavesAndVR")]
    public class GameSaveCloudTests
    {
        private readonly SavesAndVRFixture fixture;

        public GameSaveCloudTests(SavesAndVRFixture fixture)
        {
            this.fixture = fixture;
            var settings = DriveSettings.Default;
            settings.DropboxApiBaseUrl = fixture.Server.BaseAddress + "dropbox/api";
            settings.DropboxApiContentBaseUrl = fixture.Server.BaseAddress + "dropbox/content";
            settings.OneDriveApiBaseUrl = fixture.Server.BaseAddress + "onedrive/v1.0";
        }

        /// <summary>Links the drive as the program does after a log-in: the token saved, the cloud kind set.</summary>
        private static async Task<GameSaveThirdPartyCloudService> Link(GameSaveCloudKind kind, string token)
        {
            var linking = new GameSaveThirdPartyCloudService(kind);
            await linking.SaveToken(token, null);
            await linking.SetClient();
            return new GameSaveThirdPartyCloudService(kind);
        }

        /// <summary>The upload folder of a game as GameSaveDirectoryService makes it: the zip and the sync info.</summary>
        private string UploadFolder(string game, byte[] zip)
        {
            string dir = fixture.NewFolder();
            File.WriteAllBytes(Path.Combine(dir, game + ".zip"), zip);
            // The sync info carries an MD5 text built from the game name; finding it later in the
            // cloud information proves the XML travelled.
            XmlHelper.Serialize(Path.Combine(dir, game + ".xml"), new GameSaveSyncInfo(null, game, DateTime.UtcNow, "now", DateTime.Now, "UTC", zip.Length, "md5-" + game));
            return dir;
        }

        [Fact]
        public async Task SavesAreBackedUpRestoredAndMovedToAnotherDrive()
        {
            // A random suffix keeps games from different tests and runs apart on the shared
            // server.
            string game = "Game" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // 300 KB of random bytes; the fixed seed 7 makes the content the same on every run.
            byte[] zip = new byte[300 * 1024];
            new Random(7).NextBytes(zip);

            var dropbox = await Link(GameSaveCloudKind.Dropbox, "dropbox-token");
            Assert.True(dropbox.IsLogin());
            // Linking also records the cloud kind in the account's settings, which the other cloud
            // service reads back.
            Assert.Equal(GameSaveCloudKind.Dropbox, await GameSaveIxtelinCloudService.GetThirdPartCloudKind());
            var upload = await dropbox.UploadDirectoryAsync(dropbox.GetCloudBaseDirectory() + game, UploadFolder(game, zip));
            Assert.Equal(CustomErrorCodeEnum.OK, upload.CustomErrorCode);

            // Item1 carries the result code and Item2 the sync info read from the uploaded XML.
            var info = await dropbox.GetGameCloudInformationAsync(game);
            Assert.Equal(CustomErrorCodeEnum.OK, info.Item1.CustomErrorCode);
            Assert.Equal("md5-" + game, info.Item2.FileMD5);
            string restore = fixture.NewFolder();
            Assert.Equal(CustomErrorCodeEnum.OK, (await dropbox.DownloadFileAsync(dropbox.GetCloudBaseDirectory() + game + "/" + game + ".zip", restore)).CustomErrorCode);
            // The restored zip must match the uploaded bytes one for one.
            Assert.Equal(zip, File.ReadAllBytes(Path.Combine(restore, game + ".zip")));

            // Migrate: the source's files go up to the second drive under its own folder.
            var oneDrive = new GameSaveThirdPartyCloudService(GameSaveCloudKind.OneDrive);
            await oneDrive.SaveToken("onedrive-token", null);
            // A fresh service is made after SaveToken, to check that the saved token alone signs
            // it in.
            oneDrive = new GameSaveThirdPartyCloudService(GameSaveCloudKind.OneDrive);
            Assert.True(oneDrive.IsLogin());
            string moved = fixture.NewFolder();
            // Both of the game's files are downloaded into one folder, and that folder is uploaded
            // under the target's base directory.
            await dropbox.DownloadFileAsync(dropbox.GetCloudBaseDirectory() + game + "/" + game + ".zip", moved);
            await dropbox.DownloadFileAsync(dropbox.GetCloudBaseDirectory() + game + "/" + game + ".xml", moved);
            Assert.Equal(CustomErrorCodeEnum.OK, (await oneDrive.UploadDirectoryAsync(oneDrive.GetCloudBaseDirectory() + game, moved)).CustomErrorCode);
            var movedInfo = await oneDrive.GetGameCloudInformationAsync(game);
            Assert.Equal("md5-" + game, movedInfo.Item2.FileMD5);

            // An unknown game gives NotFound in Item1 instead of throwing.
            Assert.Equal(CustomErrorCodeEnum.NotFound, (await dropbox.GetGameCloudInformationAsync("NoSuchGame")).Item1.CustomErrorCode);
            dropbox.ClearSession();
            // After ClearSession, a newly made Dropbox service is not signed in either, so the
            // stored token is gone and not only the session object's.
            Assert.False(new GameSaveThirdPartyCloudService(GameSaveCloudKind.Dropbox).IsLogin());
        }

        /// <summary>Keeps what an async void method, started under it, throws (the program's crash window).</summary>
        private class FaultRecordingContext : SynchronizationContext
        {
            /// <summary>
            /// The last exception caught from a posted callback; it stays null if none threw.
            /// </summary>
            public Exception Fault;

            public override void Post(SendOrPostCallback d, object state)
            {
                // Each posted callback is wrapped so its exception is stored instead of escaping.
                // The base Post queues the wrapper to the thread pool, so the async method's
                // continuations run there.
                base.Post(_ => { try { d(state); } catch (Exception e) { Fault = e; } }, null);
            }
        }

        // A game's saves on a linked Dropbox, with OneDrive linked as the migration's target.
        private async Task<GameSaveThirdPartyCloudService> DropboxSaveToMigrate(string game)
        {
            var dropbox = await Link(GameSaveCloudKind.Dropbox, "dropbox-token");
            await dropbox.UploadDirectoryAsync(dropbox.GetCloudBaseDirectory() + game, UploadFolder(game, new byte[1000]));
            // Only the OneDrive token is saved; the tests build the target service themselves.
            await new GameSaveThirdPartyCloudService(GameSaveCloudKind.OneDrive).SaveToken("onedrive-token", null);
            return dropbox;
        }

        [Fact]
        public async Task TheMigrationStepsFromLogInToDone()
        {
            string game = "Game" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var dropbox = await DropboxSaveToMigrate(game);

            // Set up as VMSaveGames starts it; the view, once shown, reads the source drive.
            var vm = new VMSaveGamesMigrate();
            vm.Clearn();
            vm.CurrentThirdPartyCloudService = dropbox;
            vm.SourceCloudKind = GameSaveCloudKind.Dropbox;
            vm.TargetCloudKind = GameSaveCloudKind.OneDrive;
            // The browser log-in to the second drive (which needs WPF) has left its service signed in.
            vm.TargetThirdPartyCloudService = new GameSaveThirdPartyCloudService(GameSaveCloudKind.OneDrive);
            var context = new FaultRecordingContext();
            // The context is current only around the call, so the async void method's
            // continuations are posted to it and any exception lands in Fault. Clearing it
            // afterwards keeps the test's own awaits off it.
            SynchronizationContext.SetSynchronizationContext(context);
            vm.InitSourceCloudAsync();
            SynchronizationContext.SetSynchronizationContext(null);
            // Polls at most 300 times at 100 ms, about 30 seconds, until TotalSavesSize moves off
            // -1.
            for (int i = 0; i < 300 && vm.TotalSavesSize == -1; i++)
                await Task.Delay(100);
            // A short extra wait lets the rest of the async method run after the size is set.
            await Task.Delay(200);
            Assert.Null(context.Fault);
            // With the source read, the migration waits at the Login step for the target drive.
            Assert.Equal(SaveGamesMigrateStep.Login, vm.MigrateStep);
            Assert.True(vm.LoginSaveCloudCommand.CanExecute(null));

            await vm.LoginSaveCloudAsync();
            Assert.Equal(SaveGamesMigrateStep.SpaceEnough, vm.MigrateStep);
            await vm.BeginMigrateAsync();

            Assert.Equal(SaveGamesMigrateStep.Finish, vm.MigrateStep);
            // Every game counted on the source must be counted as migrated.
            Assert.Equal(vm.TotalGamesCount, vm.MigratedGamesCount);
            Assert.Equal("md5-" + game, (await vm.TargetThirdPartyCloudService.GetGameCloudInformationAsync(game)).Item2.FileMD5);
        }

        [Fact]
        public async Task AMigrationWhoseUploadFailsKeepsTheSourceSaves()
        {
            string game = "Game" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var dropbox = await DropboxSaveToMigrate(game);
            var vm = new VMSaveGamesMigrate();
            vm.Clearn();
            vm.CurrentThirdPartyCloudService = dropbox;
            vm.TargetThirdPartyCloudService = new GameSaveThirdPartyCloudService(GameSaveCloudKind.OneDrive);
            vm.InitSourceCloudAsync();
            for (int i = 0; i < 300 && vm.TotalSavesSize == -1; i++)
                await Task.Delay(100);

            var oneDrive = fixture.Server.Area<Ixtelin.Stubs.Servers.CloudDrive.OneDriveArea>();
            long quota = oneDrive.Quota;
            // A zero quota on the OneDrive side makes the upload fail. The finally block restores
            // the quota, because later tests use the same server.
            oneDrive.Quota = 0;
            try { await vm.BeginMigrateAsync(); }
            finally { oneDrive.Quota = quota; }

            // The save must still be found on the source drive after the failed migration.
            Assert.Equal(CustomErrorCodeEnum.OK, (await dropbox.GetGameCloudInformationAsync(game)).Item1.CustomErrorCode);
        }
    }
}
