using System;
using System.IO;
using System.Linq;
using Ixtelin.CloudDrive;
using Ixtelin.CloudDrive.Dropbox;
using Ixtelin.CloudDrive.GoogleDrive;
using Ixtelin.CloudDrive.OneDrive;
using Ixtelin.CloudDrive.Properties;
using Ixtelin.Stubs.Servers;
using Ixtelin.Stubs.Servers.CloudDrive;
using Xunit;

namespace Ixtelin.Evnelia.Tests.CloudDrive
{
    /// <summary>
    /// One stand-in server for the cloud drive tests, the clients' hosts pointed at it; a temp folder for
    /// the local files.
    /// </summary>
    public class CloudDriveFixture : IDisposable
    {
        public StubServer Server { get; private set; }
        public string Folder { get; private set; }

        public CloudDriveFixture()
        {
            Server = new StubServer().Start();
            var settings = Settings.Default;
            settings.DropboxApiBaseUrl = Server.BaseAddress + "dropbox/api";
            settings.DropboxApiContentBaseUrl = Server.BaseAddress + "dropbox/content";
            settings.DropboxWebBaseUrl = Server.BaseAddress + "dropbox/www";
            settings.GoogleDriveApiBaseUrl = Server.BaseAddress + "gdrive";
            settings.GoogleAccountsBaseUrl = Server.BaseAddress + "gaccounts";
            settings.OneDriveApiBaseUrl = Server.BaseAddress + "onedrive/v1.0";
            settings.OneDriveLoginBaseUrl = Server.BaseAddress + "live";

            Folder = Path.Combine(Path.GetTempPath(), "clouddrive-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// A client of the drive with a token (as the program makes it from the saved token), with small
        /// chunk sizes so that files of a few hundred KB go up in chunks.
        /// </summary>
        public BaseClient Client(string drive, string token = "token", string refreshToken = null)
        {
            BaseClient client;
            switch (drive)
            {
                case "Dropbox":
                    client = new DropboxClient("key", "secret", "https://callback.example/") { UploadStrategyDividingSize = 200 * 1024, ChunkSize = 256 * 1024 };
                    break;
                case "GoogleDrive":
                    client = new GoogleDriveClient("key", "secret", "developer-key", "urn:ietf:wg:oauth:2.0:oob") { ChunkSize = 256 * 1024 };
                    break;
                default:
                    client = new OneDriveClient("key", "secret", "https://login.live.com/oauth20_desktop.srf") { UploadStrategyDividingSize = 200 * 1024, FragmentSize = 320 * 1024 };
                    break;
            }
            client.SetToken(token, refreshToken);
            return client;
        }

        /// <summary>The stand-in of the drive.</summary>
        public CloudDriveArea Area(string drive)
        {
            return drive == "Dropbox" ? (CloudDriveArea)Server.Area<DropboxArea>() : drive == "GoogleDrive" ? Server.Area<GoogleDriveArea>() : (CloudDriveArea)Server.Area<OneDriveArea>();
        }

        /// <summary>
        /// The cloud folder of the saves as the program names it (back-slashed, ending in one).
        /// </summary>
        public static string SavesFolder(string drive)
        {
            return drive == "Dropbox" ? "\\Savegames\\" : "\\IxtelinCortex\\Savegames\\";
        }

        /// <summary>A new local folder with files of the given names and sizes (a '/' in a name makes a subfolder).</summary>
        public string MakeDirectory(params object[] namesAndSizes)
        {
            var dir = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            for (int i = 0; i < namesAndSizes.Length; i += 2)
            {
                var path = Path.Combine(dir, (string)namesAndSizes[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                int size = (int)namesAndSizes[i + 1];
                File.WriteAllBytes(path, Enumerable.Range(0, size).Select(b => (byte)((b * 31 + i + size) % 251)).ToArray());
            }
            return dir;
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
            try { Directory.Delete(Folder, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("CloudDrive")]
    public class CloudDriveCollection : ICollectionFixture<CloudDriveFixture>
    {
    }
}
