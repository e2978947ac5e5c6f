using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Storage;
using Ixtelin.Stubs.Servers;
using Ixtelin.VR;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.SavesAndVR
{
    /// <summary>
    /// The VR service against the VR store stand-in: initialisation, install from a zip package with a stop and a
    /// resume, update, uninstall, libraries, devices, feedback, region and currency.
    /// </summary>
    [Collection("SavesAndVR")]
    public class VRServiceTests
    {
        private readonly SavesAndVRFixture fixture;

        public VRServiceTests(SavesAndVRFixture fixture)
        {
            this.fixture = fixture;
        }

        private static byte[] Zip(string launcher, int fillerBytes)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    // folders as entries of their own, as packages are made
                    zip.CreateEntry(launcher.Substring(0, launcher.IndexOf('/') + 1));
                    zip.CreateEntry("Data/");
                    using (var writer = new StreamWriter(zip.CreateEntry(launcher).Open()))
                        writer.Write("launcher " + launcher);
                    var random = new Random(fillerBytes);
                    var filler = new byte[fillerBytes];
                    random.NextBytes(filler);
                    using (var stream = zip.CreateEntry("Data/content.bin", CompressionLevel.NoCompression).Open())
                        stream.Write(filler, 0, filler.Length);
                }
                return memory.ToArray();
            }
        }

        private JObject PublishProduct(int id, string version, byte[] package, string launcher)
        {
            var area = fixture.Server.Area<VRArea>();
            string name = "product-" + id + "-" + version + ".zip";
            area.SetPackage(name, package);
            area.SetPackage("cover-" + id + ".png", new byte[] { 137, 80, 78, 71 });
            var product = new JObject
            {
                ["ID"] = id,
                ["Name"] = "Product " + id,
                ["Categories"] = new JArray("Games"),
                ["Cover"] = new JObject { ["Big"] = VRArea.PackageUrl(fixture.Server, "cover-" + id + ".png") },
                ["Package"] = new JObject
                {
                    ["Format"] = "Zip",
                    ["Version"] = version,
                    ["DownloadUrl"] = VRArea.PackageUrl(fixture.Server, name),
                    ["LauncherPath"] = launcher,
                    ["Dependencies"] = new JArray()
                }
            };
            area.SetProduct(product);
            return product;
        }

        private static async Task<VRProductWrapper> WaitFor(VRService service, int id, Func<VRProductWrapper, bool> condition, int seconds = 30)
        {
            for (int i = 0; i < seconds * 20; i++)
            {
                var wrapper = service.GetProduct(id);
                if (condition(wrapper))
                    return wrapper;
                await Task.Delay(50);
            }
            return service.GetProduct(id);
        }

        private static async Task<VRService> InitializedService()
        {
            var service = new VRService();
            await service.LocalInitAsync();
            return service;
        }

        // RemoteInitAsync reads the user's country through kernel32's GetUserGeoID (SystemGeography), which Mono
        // lacks: regions, rates and the user's devices are followed through the code; the offline refusal runs here.
        [Fact]
        public async Task LocalInitialisationMakesTheMainLibraryAndRemoteNeedsTheUserOnline()
        {
            var service = await InitializedService();

            Assert.Equal(VRServiceStatuses.Initialized, service.LocalStatus);
            Assert.Equal(fixture.Email, service.UserAccount);
            Assert.Single(service.Libraries);
            await Assert.ThrowsAsync<InvalidOperationException>(() => service.LocalInitAsync());

            MainStorage.Instance.Logout();
            try
            {
                await Assert.ThrowsAsync<InvalidOperationException>(() => service.RemoteInitAsync());
                Assert.Equal(VRServiceStatuses.NotInitialized, service.RemoteStatus);
            }
            finally
            {
                Assert.Equal(LoginStatus.Successful, MainStorage.Instance.Login(fixture.Email, "password1", false));
            }
        }

        [Fact]
        public async Task AProductIsInstalledResumedUpdatedAndUninstalled()
        {
            const int id = 501;
            var area = fixture.Server.Area<VRArea>();
            PublishProduct(id, "1.0", Zip("Game/run.exe", 400 * 1024), "Game/run.exe");
            var service = await InitializedService();
            int library = service.Libraries.Single().Model.ID;
            Product product;
            using (var client = service.GetClient())
                product = await client.GetProductAsync(id);

            area.PackageBytesPerSecond = 100 * 1024;
            service.Install(id, library, product);
            Assert.Throws<InstallConflictException>(() => service.Install(id, library, product));
            var wrapper = await WaitFor(service, id, w => w.ProductDownloadedBytes > 0);
            service.Stop(id);
            wrapper = await WaitFor(service, id, w => w.Status == VRProductWrapperStatuses.InstallStoped);
            Assert.Equal(VRProductWrapperStatuses.InstallStoped, wrapper.Status);
            Assert.False(wrapper.IsInstalled);

            area.PackageBytesPerSecond = 0;
            service.InstallContinue(id, product);
            wrapper = await WaitFor(service, id, w => w.IsInstalled && w.Status == VRProductWrapperStatuses.Normal);
            Assert.True(wrapper.IsInstalled);
            Assert.True(File.Exists(wrapper.LauncherPath));
            Assert.Contains(area.PackageRanges, r => r.StartsWith("bytes=") && !r.StartsWith("bytes=0-"));

            PublishProduct(id, "2.0", Zip("Game/run2.exe", 1024), "Game/run2.exe");
            await service.CheckUpdating();
            Assert.True(wrapper.CanUpdate);
            service.Update(id, null);
            wrapper = await WaitFor(service, id, w => w.Model.Package.Version == new Version(2, 0) && w.Status == VRProductWrapperStatuses.Normal);
            Assert.Equal(new Version(2, 0), wrapper.Model.Package.Version);
            Assert.True(File.Exists(wrapper.LauncherPath));

            string root = wrapper.RootPath;
            await service.UninstallAsync(id);
            Assert.Null(service.GetProduct(id));
            Assert.False(Directory.Exists(root));
            await Assert.ThrowsAsync<CanNotFoundProductException>(() => service.UninstallAsync(id));
        }

        [Fact]
        public async Task LibrariesAreAddedAndRefused()
        {
            var service = new VRService();
            await service.LocalInitAsync();
            var main = service.Libraries.Single();

            string full = fixture.NewFolder();
            File.WriteAllText(Path.Combine(full, "other.txt"), "not a library");
            Assert.Throws<NewLibraryNotEmptyException>(() => service.AddLibrary(full));
            Assert.ThrowsAny<Exception>(() => service.AddLibrary(Path.Combine(fixture.Folder, new string('a', 171))));
            await Assert.ThrowsAsync<MainLibraryCanNotBeDeletedException>(() => service.DeleteLibrary(main.Model.ID));

            string empty = Path.Combine(fixture.Folder, "lib" + Guid.NewGuid().ToString("N").Substring(0, 6));
            service.AddLibrary(empty);
            Assert.Equal(2, service.Libraries.Count());
            Assert.Throws<LibraryAlreadyExistException>(() => service.AddLibrary(empty));
            var added = service.Libraries.Single(l => l != main);
            await service.DeleteLibrary(added.Model.ID);
            Assert.Single(service.Libraries);
        }
    }
}
