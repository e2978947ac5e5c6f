/*
 * Runs the same backup scenarios against each of the three drive clients, all sharing the one
 * CloudDriveFixture server and temp folder through the "CloudDrive" collection. Each test builds
 * its cloud folder as the drive's saves folder plus a fresh random game name, so tests on the same
 * drive never meet each other's folders. The scenarios cover a full upload, list, download,
 * replace and delete cycle, not-found codes, a cancelled upload, empty folders, a quota refusal
 * and a token refresh. The quota test changes the shared area and puts it back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.CloudDrive.InterfaceDefine;
using Xunit;

namespace Ixtelin.Evnelia.Tests.CloudDrive
{
    /// <summary>
    /// The cloud drive clients as the game-save services use them (a saved token, the saves folder of
    /// the drive, one folder per game), against the stand-in drives.
    /// </summary>
    [Collection("CloudDrive")]
    public class CloudDriveClientTests
    {
        /// <summary>
        /// Each row is one run of every MemberData theory; these names are what fixture.Client,
        /// Area and SavesFolder switch on, and any other name falls through to OneDrive in Client
        /// and Area.
        /// </summary>
        public static readonly object[][] Drives = { new object[] { "Dropbox" }, new object[] { "GoogleDrive" }, new object[] { "OneDrive" } };

        private readonly CloudDriveFixture fixture;

        public CloudDriveClientTests(CloudDriveFixture fixture)
        {
            this.fixture = fixture;
        }

        private static string NewGame()
        {
            // Eight hex digits of a GUID, e.g. "Game 3f9a0c12"; the later StartsWith(game) checks
            // rely on this prefix being unique.
            return "Game " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static void AssertSameFiles(string expected, string actual)
        {
            // Paths are cut to what follows the root and sorted, so the two lists compare
            // regardless of GetFiles order; only files are listed, so empty folders never count.
            var files = Directory.GetFiles(expected, "*", SearchOption.AllDirectories).Select(f => f.Substring(expected.Length)).OrderBy(f => f).ToList();
            Assert.Equal(files, Directory.GetFiles(actual, "*", SearchOption.AllDirectories).Select(f => f.Substring(actual.Length)).OrderBy(f => f));
            foreach (var file in files)
                Assert.Equal(File.ReadAllBytes(expected + file), File.ReadAllBytes(actual + file));
        }

        [Theory]
        [MemberData(nameof(Drives))]
        public async Task BackUpListRestoreReplaceAndDelete(string drive)
        {
            var client = fixture.Client(drive);
            var game = NewGame();
            var cloudDir = CloudDriveFixture.SavesFolder(drive) + game;
            // Name and size pairs; "Sub/extra.bin" makes a subfolder, and the 600 KB zip is larger
            // than every chunk size the fixture sets, so it goes up in more than one chunk.
            var local = fixture.MakeDirectory(game + ".xml", 300, game + ".zip", 600 * 1024, "Sub/extra.bin", 1000);
            // 300 + 614400 + 1000 = 615700 bytes, the figure the space and folder-size checks
            // expect.
            long size = 300 + 600 * 1024 + 1000;

            var before = await client.GetAccountInfoAsync();
            Assert.Equal(CustomErrorCodeEnum.OK, before.CustomErrorCode);
            Assert.Equal(fixture.Area(drive).Quota, before.TotalSpace);

            var upload = await client.UploadDirectoryAsync(cloudDir, local);
            Assert.Equal(CustomErrorCodeEnum.OK, upload.CustomErrorCode);

            var after = await client.GetAccountInfoAsync();
            // Used space grows and free space shrinks by exactly the 615700 file bytes.
            Assert.Equal(before.UsedSpace + size, after.UsedSpace);
            Assert.Equal(before.FreeSpace - size, after.FreeSpace);

            // the game's folder, with the size of all its files; the temporary folder is gone
            var list = await client.GetChildMetaFilesInfoAsync(CloudDriveFixture.SavesFolder(drive));
            Assert.Equal(CustomErrorCodeEnum.OK, list.CustomErrorCode);
            // Single over names starting with the game name fails if any temporary folder with
            // that prefix is left beside the game's folder.
            var entry = Assert.Single(list.MetaFileInfos, m => m.FileName.StartsWith(game));
            Assert.Equal(game, entry.FileName);
            Assert.True(entry.IsDir);
            // The folder's size is the sum of all its files, the one in Sub included.
            Assert.Equal(size, entry.FileSize);

            var fileBack = fixture.NewFolder();
            // The file lands in fileBack under its own name, which is where the next line reads
            // it.
            var download = await client.DownloadFileAsync(cloudDir + "/" + game + ".zip", fileBack);
            Assert.Equal(CustomErrorCodeEnum.OK, download.CustomErrorCode);
            Assert.Equal(File.ReadAllBytes(Path.Combine(local, game + ".zip")), File.ReadAllBytes(Path.Combine(fileBack, game + ".zip")));

            // A not yet existing folder named after the game inside a fresh folder.
            var dirBack = Path.Combine(fixture.NewFolder(), game);
            download = await client.DownloadDirectoryAsync(cloudDir, dirBack);
            Assert.Equal(CustomErrorCodeEnum.OK, download.CustomErrorCode);
            AssertSameFiles(local, dirBack);

            // the next backup takes the place of the first
            var second = fixture.MakeDirectory(game + ".xml", 500);
            upload = await client.UploadDirectoryAsync(cloudDir, second);
            Assert.Equal(CustomErrorCodeEnum.OK, upload.CustomErrorCode);
            dirBack = Path.Combine(fixture.NewFolder(), game);
            download = await client.DownloadDirectoryAsync(cloudDir, dirBack);
            Assert.Equal(CustomErrorCodeEnum.OK, download.CustomErrorCode);
            AssertSameFiles(second, dirBack);

            var delete = await client.DeleteFileAsync(cloudDir);
            Assert.Equal(CustomErrorCodeEnum.OK, delete.CustomErrorCode);
            list = await client.GetChildMetaFilesInfoAsync(CloudDriveFixture.SavesFolder(drive));
            Assert.DoesNotContain(list.MetaFileInfos, m => m.FileName.StartsWith(game));
        }

        /// <summary>
        /// The same replacement through the synchronous methods.
        /// </summary>
        [Theory]
        [MemberData(nameof(Drives))]
        public void ASecondBackupWithoutAwaitReplacesTheFirst(string drive)
        {
            var client = fixture.Client(drive);
            var game = NewGame();
            var cloudDir = CloudDriveFixture.SavesFolder(drive) + game;
            Assert.Equal(CustomErrorCodeEnum.OK, client.UploadDirectory(cloudDir, fixture.MakeDirectory(game + ".xml", 100)).CustomErrorCode);

            var second = fixture.MakeDirectory(game + ".xml", 500);
            Assert.Equal(CustomErrorCodeEnum.OK, client.UploadDirectory(cloudDir, second).CustomErrorCode);
            var dirBack = Path.Combine(fixture.NewFolder(), game);
            Assert.Equal(CustomErrorCodeEnum.OK, client.DownloadDirectory(cloudDir, dirBack).CustomErrorCode);
            AssertSameFiles(second, dirBack);
        }

        [Theory]
        [MemberData(nameof(Drives))]
        public async Task MissingFileAndFolderAreNotFound(string drive)
        {
            var client = fixture.Client(drive);
            // This folder is never created.
            var cloudDir = CloudDriveFixture.SavesFolder(drive) + NewGame();

            var into = fixture.NewFolder();
            var download = await client.DownloadFileAsync(cloudDir + "/Game.xml", into);
            // Each call reports a missing path with its own code: download FILE_NOT_FAOUNT,
            // listing ErrorDirectory with an empty list, delete NotFound.
            Assert.Equal(CustomErrorCodeEnum.FILE_NOT_FAOUNT, download.CustomErrorCode);

            var list = await client.GetChildMetaFilesInfoAsync(cloudDir);
            Assert.Equal(CustomErrorCodeEnum.ErrorDirectory, list.CustomErrorCode);
            Assert.Empty(list.MetaFileInfos);

            var delete = await client.DeleteFileAsync(cloudDir);
            Assert.Equal(CustomErrorCodeEnum.NotFound, delete.CustomErrorCode);
        }

        [Theory]
        [MemberData(nameof(Drives))]
        public async Task CancelledBackupLeavesTheLastOne(string drive)
        {
            var client = fixture.Client(drive);
            var game = NewGame();
            var cloudDir = CloudDriveFixture.SavesFolder(drive) + game;
            // A 100-byte backup that the cancelled upload must leave in place.
            Assert.Equal(CustomErrorCodeEnum.OK, (await client.UploadDirectoryAsync(cloudDir, fixture.MakeDirectory(game + ".xml", 100))).CustomErrorCode);

            // Set once, by the first progress event that has moved bytes.
            Task cancel = null;
            client.HttpSendProgress += (s, e) =>
            {
                if (e.TransferredBytes > 0 && cancel == null)
                {
                    cancel = client.CancelUploadDirectoryAsync();
                    // Keeps the handler, and the thread that raised the event, busy for 500 ms
                    // after the cancel starts.
                    Thread.Sleep(500);
                }
            };
            var upload = await client.UploadDirectoryAsync(cloudDir, fixture.MakeDirectory(game + ".zip", 3 * 1024 * 1024));
            // If no progress event with bytes fired, cancel is still null and awaiting it throws,
            // so the test also requires progress to be reported.
            await cancel;
            Assert.Equal(CustomErrorCodeEnum.OperationCancel, upload.CustomErrorCode);

            var list = await client.GetChildMetaFilesInfoAsync(CloudDriveFixture.SavesFolder(drive));
            var entry = Assert.Single(list.MetaFileInfos, m => m.FileName.StartsWith(game));
            Assert.Equal(game, entry.FileName);
            // 100 bytes means the first backup is whole and nothing of the 3 MB zip was kept.
            Assert.Equal(100, entry.FileSize);
        }

        [Theory]
        [MemberData(nameof(Drives))]
        public async Task AnEmptyFolderIsNoBackupAndAnEmptySubfolderIsPassedOver(string drive)
        {
            var client = fixture.Client(drive);
            var game = NewGame();
            var cloudDir = CloudDriveFixture.SavesFolder(drive) + game;

            // An empty local folder is refused with NotFound.
            Assert.Equal(CustomErrorCodeEnum.NotFound, (await client.UploadDirectoryAsync(cloudDir, fixture.NewFolder())).CustomErrorCode);

            var local = fixture.MakeDirectory(game + ".xml", 100);
            // AssertSameFiles compares files only, so this checks that the empty subfolder does
            // not stop the upload, whether or not it comes back.
            Directory.CreateDirectory(Path.Combine(local, "Empty"));
            Assert.Equal(CustomErrorCodeEnum.OK, client.UploadDirectory(cloudDir, local).CustomErrorCode);
            var dirBack = Path.Combine(fixture.NewFolder(), game);
            Assert.Equal(CustomErrorCodeEnum.OK, client.DownloadDirectory(cloudDir, dirBack).CustomErrorCode);
            AssertSameFiles(local, dirBack);
        }

        [Theory]
        [MemberData(nameof(Drives))]
        public async Task BackupPastTheFreeSpaceIsRefusedWhole(string drive)
        {
            var client = fixture.Client(drive);
            var game = NewGame();
            var area = fixture.Area(drive);
            var quota = area.Quota;
            try
            {
                // Free space becomes exactly 1000; the backup below needs 5100, of which the
                // 100-byte file alone would fit.
                area.Quota = (await client.GetAccountInfoAsync()).UsedSpace + 1000;
                var account = await client.GetAccountInfoAsync();
                Assert.Equal(1000, account.FreeSpace);

                var upload = await client.UploadDirectoryAsync(CloudDriveFixture.SavesFolder(drive) + game, fixture.MakeDirectory(game + ".xml", 100, game + ".zip", 5000));
                // The test expects HttpError and, below, no game folder and still 1000 bytes free,
                // so not even the small file may remain.
                Assert.Equal(CustomErrorCodeEnum.HttpError, upload.CustomErrorCode);

                var list = await client.GetChildMetaFilesInfoAsync(CloudDriveFixture.SavesFolder(drive));
                Assert.DoesNotContain(list.MetaFileInfos, m => m.FileName.StartsWith(game));
                Assert.Equal(1000, (await client.GetAccountInfoAsync()).FreeSpace);
            }
            finally
            {
                // The area is shared by every test in the collection, so its quota must be
                // restored even when an assertion fails.
                area.Quota = quota;
            }
        }

        [Theory]
        [InlineData("GoogleDrive")]
        [InlineData("OneDrive")]
        public async Task ExpiredTokenIsRefreshedAndHandedOn(string drive)
        {
            var client = fixture.Client(drive, "expired-" + drive, "refresh-" + drive);
            // The fixture's server now treats this token as expired, forcing the client to refresh
            // it.
            fixture.Area(drive).ExpireToken("expired-" + drive);
            LoginResult changed = null;
            client.OnTokenChanged += (s, e) => changed = e;

            var account = await client.GetAccountInfoAsync();

            Assert.Equal(CustomErrorCodeEnum.OK, account.CustomErrorCode);
            Assert.NotNull(changed);
            Assert.NotEqual("expired-" + drive, changed.Token);
            // The refresh token is handed on unchanged while the access token is new.
            Assert.Equal("refresh-" + drive, changed.RefreshToken);
        }
    }
}
