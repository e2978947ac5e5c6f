/*
 * Exercises VRService end to end against the fixture's HTTP server. Products are published as JSON
 * records plus zip bytes through VRArea; the service is then initialised locally (libraries, the
 * signed-in account) or remotely (regions, devices, currency rates) and driven through install,
 * stop, resume, update and uninstall. Background work is watched by polling GetProduct through
 * WaitFor, not through events. Tests that read the user's country run inside UserLocale, which
 * restores LC_ALL and Mono's cached culture afterwards. Server state is shared across the
 * collection, so each test uses its own product IDs and name prefixes.
 */
using System;
using System.IO;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel.VR;
using Ixtelin.Storage;
using Ixtelin.Stubs.Servers;
using Ixtelin.VR;
using Newtonsoft.Json.Linq;
using Xunit;
using ServiceSettings = Ixtelin.Evnelia.Services.Properties.Settings;

namespace Ixtelin.Evnelia.Tests.Services.SavesAndVR
{
    /// <summary>
    /// The VR service against the VR store stand-in: initialisation, install from a zip package with a stop and a
    /// resume, update, uninstall, libraries, devices, feedback, region and currency.
    /// </summary>
    [Collection("SavesAndVR")]
    public class VRServiceTests
    {
        /// <summary>
        /// Shared state for the collection: the server, the signed-in user's email and the folder
        /// helpers used below.
        /// </summary>
        private readonly SavesAndVRFixture fixture;

        public VRServiceTests(SavesAndVRFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds a zip in memory with the launcher file holding a short text, a Data/content.bin
        /// of fillerBytes random bytes and, optionally, explicit folder entries. The generator is
        /// seeded with the size, so one size always yields the same bytes. NoCompression keeps the
        /// package at least fillerBytes long, which is what makes a rate-limited download slow.
        /// </summary>
        private static byte[] Zip(string launcher, int fillerBytes, bool folderEntries = true)
        {
            using (var memory = new MemoryStream())
            {
                // leaveOpen is true so that disposing the archive writes its central directory
                // into the memory stream without closing it. ToArray must run after that dispose,
                // or the bytes would not form a complete zip.
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    // folders as entries of their own, as packages are made, or only in the paths of their files
                    if (folderEntries)
                    {
                        // For "Game/run.exe" this keeps everything up to and including the first
                        // slash, giving "Game/".
                        zip.CreateEntry(launcher.Substring(0, launcher.IndexOf('/') + 1));
                        zip.CreateEntry("Data/");
                    }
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

        /// <summary>
        /// Publishes one product version: the zip and a cover are stored as downloadable files, and
        /// a product record pointing at them is registered. The package file name carries both ID
        /// and version, so publishing 2.0 adds a file beside 1.0 instead of overwriting it. Calling
        /// SetProduct again with the same ID is what a later CheckUpdating sees as newer.
        /// </summary>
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

        /// <summary>
        /// Polls every 50 ms, 20 times a second, so the default 30 seconds means 600 tries. On
        /// timeout it returns the latest wrapper without throwing, which leaves the caller's next
        /// Assert to report the state that was reached.
        /// </summary>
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

        /// <summary>
        /// A new service after LocalInitAsync alone; a second LocalInitAsync on the same service
        /// throws, so each test builds its own.
        /// </summary>
        private static async Task<VRService> InitializedService()
        {
            var service = new VRService();
            await service.LocalInitAsync();
            return service;
        }

        /// <summary>
        /// Runs as a user whose locale is the one given: GetUserGeoID (the native stand-in libWinGeo) reads the country
        /// from LC_ALL, and Mono reads the user's culture from it once, forgotten here so that it is read again.
        /// </summary>
        private sealed class UserLocale : IDisposable
        {
            /// <summary>
            /// Looked up once by name. It is static, hence the null target in Set; writing null
            /// into it makes the next culture read come from the environment again.
            /// </summary>
            private static readonly FieldInfo MonoUserCulture =
                typeof(CultureInfo).GetField("default_current_culture", BindingFlags.Static | BindingFlags.NonPublic);
            /// <summary>
            /// Field initialisers run before the constructor changes LC_ALL, so this holds the
            /// caller's value, null included, for Dispose to put back.
            /// </summary>
            private readonly string old = Environment.GetEnvironmentVariable("LC_ALL");

            public UserLocale(string locale)
            {
                Set(locale);
            }

            private static void Set(string locale)
            {
                Environment.SetEnvironmentVariable("LC_ALL", locale);
                MonoUserCulture.SetValue(null, null);
            }

            public void Dispose()
            {
                // Passing a null saved value to SetEnvironmentVariable removes LC_ALL, so a run
                // that had no locale set goes back to none.
                Set(old);
            }
        }

        [Fact]
        public async Task LocalInitialisationMakesTheMainLibraryAndRemoteNeedsTheUserOnline()
        {
            var service = await InitializedService();

            Assert.Equal(VRServiceStatuses.Initialized, service.LocalStatus);
            Assert.Equal(fixture.Email, service.UserAccount);
            Assert.Single(service.Libraries);
            await Assert.ThrowsAsync<InvalidOperationException>(() => service.LocalInitAsync());

            // Once signed out, remote initialisation must fail and leave RemoteStatus at
            // NotInitialized.
            MainStorage.Instance.Logout();
            try
            {
                await Assert.ThrowsAsync<InvalidOperationException>(() => service.RemoteInitAsync());
                Assert.Equal(VRServiceStatuses.NotInitialized, service.RemoteStatus);
            }
            finally
            {
                // The fixture's user is signed back in inside finally, because later tests in the
                // collection expect a signed-in account. The assert checks that this re-login
                // succeeded.
                Assert.Equal(LoginStatus.Successful, MainStorage.Instance.Login(fixture.Email, "password1", false));
            }
        }

        [Fact]
        public async Task AProductIsInstalledResumedUpdatedAndUninstalled()
        {
            const int id = 501;
            var area = fixture.Server.Area<VRArea>();
            // Version 1.0 has 400 KiB of filler and no folder entries, so its folders appear only
            // in file paths.
            PublishProduct(id, "1.0", Zip("Game/run.exe", 400 * 1024, folderEntries: false), "Game/run.exe");
            var service = await InitializedService();
            int library = service.Libraries.Single().Model.ID;
            Product product;
            using (var client = service.GetClient())
                product = await client.GetProductAsync(id);

            // At 100 KiB a second the 400 KiB package takes several seconds to arrive, so Stop
            // lands while the download is under way. Waiting for some downloaded bytes first makes
            // sure Stop interrupts a transfer that has already started.
            area.PackageBytesPerSecond = 100 * 1024;
            service.Install(id, library, product);
            // While the first install is running, a second one for the same ID is refused.
            Assert.Throws<InstallConflictException>(() => service.Install(id, library, product));
            var wrapper = await WaitFor(service, id, w => w.ProductDownloadedBytes > 0);
            service.Stop(id);
            wrapper = await WaitFor(service, id, w => w.Status == VRProductWrapperStatuses.InstallStoped);
            Assert.Equal(VRProductWrapperStatuses.InstallStoped, wrapper.Status);
            Assert.False(wrapper.IsInstalled);

            // The rate is set back to 0 before resuming, so the rest of the package is not held to
            // the earlier limit.
            area.PackageBytesPerSecond = 0;
            service.InstallContinue(id, product);
            wrapper = await WaitFor(service, id, w => w.IsInstalled && w.Status == VRProductWrapperStatuses.Normal);
            Assert.True(wrapper.IsInstalled);
            Assert.True(File.Exists(wrapper.LauncherPath));
            // At least one Range request must start past byte 0, which shows the resume fetched
            // only the missing tail instead of starting over.
            Assert.Contains(area.PackageRanges, r => r.StartsWith("bytes=") && !r.StartsWith("bytes=0-"));

            // Republishes the same ID as 2.0 with a 1 KiB package and a different launcher.
            // CheckUpdating compares against it and sets CanUpdate on the wrapper the test already
            // holds.
            PublishProduct(id, "2.0", Zip("Game/run2.exe", 1024), "Game/run2.exe");
            await service.CheckUpdating();
            Assert.True(wrapper.CanUpdate);
            service.Update(id, null);
            // Both the new version and a return to Normal are awaited, so the launcher check below
            // runs only after the update has settled.
            wrapper = await WaitFor(service, id, w => w.Model.Package.Version == new Version(2, 0) && w.Status == VRProductWrapperStatuses.Normal);
            Assert.Equal(new Version(2, 0), wrapper.Model.Package.Version);
            Assert.True(File.Exists(wrapper.LauncherPath));

            // RootPath is read before uninstalling, because afterwards GetProduct returns null.
            string root = wrapper.RootPath;
            await service.UninstallAsync(id);
            Assert.Null(service.GetProduct(id));
            Assert.False(Directory.Exists(root));
            // Uninstalling an ID the service no longer knows throws instead of doing nothing.
            await Assert.ThrowsAsync<CanNotFoundProductException>(() => service.UninstallAsync(id));
        }

        [Fact]
        public async Task LibrariesAreAddedAndRefused()
        {
            var service = new VRService();
            await service.LocalInitAsync();
            var main = service.Libraries.Single();

            // A folder that already holds an unrelated file is refused as a new library.
            string full = fixture.NewFolder();
            File.WriteAllText(Path.Combine(full, "other.txt"), "not a library");
            Assert.Throws<NewLibraryNotEmptyException>(() => service.AddLibrary(full));
            // A 171-character folder name is refused; the test accepts any exception type.
            Assert.ThrowsAny<Exception>(() => service.AddLibrary(Path.Combine(fixture.Folder, new string('a', 171))));
            await Assert.ThrowsAsync<MainLibraryCanNotBeDeletedException>(() => service.DeleteLibrary(main.Model.ID));

            // A random six-character suffix gives a fresh path. The folder is not created first,
            // so AddLibrary must accept a path that does not exist yet.
            string empty = Path.Combine(fixture.Folder, "lib" + Guid.NewGuid().ToString("N").Substring(0, 6));
            service.AddLibrary(empty);
            Assert.Equal(2, service.Libraries.Count());
            // Adding the same path twice is a conflict rather than a second entry.
            Assert.Throws<LibraryAlreadyExistException>(() => service.AddLibrary(empty));
            var added = service.Libraries.Single(l => l != main);
            await service.DeleteLibrary(added.Model.ID);
            Assert.Single(service.Libraries);
        }

        [Fact]
        public async Task RemoteInitialisationTakesTheRegionOfTheUsersCountryWithDevicesAndRates()
        {
            // en_CA makes the user's country Canada, as the SystemGeography assert below confirms.
            using (new UserLocale("en_CA.UTF-8"))
            {
                var service = new VRService();
                await service.RemoteInitAsync();

                Assert.Equal(VRServiceStatuses.Initialized, service.RemoteStatus);
                Assert.Equal("CA", SystemGeography.GetCurrentRegion().TwoLetterISORegionName);
                // Canada is one of the US region's countries; the disabled CN region is left out
                Assert.Equal("US", service.CurrentRegion.Name);
                // Only enabled regions are listed; names are sorted first so the server's order
                // doesn't matter.
                Assert.Equal(new[] { "DE", "US" }, service.Regions.Select(r => r.Name).OrderBy(n => n));
                Assert.Throws<InvalidOperationException>(() => service.SetCurrentRegion("CN"));
                // Device types keep the server's order, while devices are sorted before they are
                // compared.
                Assert.Equal(new[] { 1, 2 }, service.DeviceTypes.Select(t => t.ID));
                Assert.Equal(new[] { 1, 2, 3 }, service.AllDevices.Select(d => d.ID).OrderBy(i => i));

                // the store prices in no Canadian dollars: prices stay in the region's dollars until the user picks a rate
                Assert.Equal("USD", service.CurrentCurrencyName);
                // In the region's own currency the rate is exactly 1.0.
                Assert.Equal(1.0, service.CurrentServerToLocalExchangeRate);
                service.SetCurrentCurrency("EUR");
                // Compared to six decimal places, since the rate is a double.
                Assert.Equal(0.9, service.CurrentServerToLocalExchangeRate, 6);
                Assert.Throws<InvalidOperationException>(() => service.SetCurrentCurrency("JPY"));
                // RemoteInitAsync, like LocalInitAsync, runs once per service; a second call
                // throws.
                await Assert.ThrowsAsync<InvalidOperationException>(() => service.RemoteInitAsync());
            }
        }

        [Fact]
        public async Task AGermanUsersVRStartsInTheDERegionAtTheStandInAddressInEuros()
        {
            using (new UserLocale("de_DE.UTF-8"))
            {
                var service = new VRService();
                await service.RemoteInitAsync();

                Assert.Equal(VRServiceStatuses.Initialized, service.RemoteStatus);
                // The de_DE locale puts the user in the DE region.
                Assert.Equal("DE", service.CurrentRegion.Name);
                Assert.NotEmpty(service.AllDevices);
                using (var client = service.GetClient())
                    Assert.NotNull(await client.GetDeviceTypesAsync());
                // EUR is a base currency: the user stays in euros, and can see the region's prices in dollars
                Assert.Equal("EUR", service.CurrentCurrencyName);
                Assert.Equal(1.0, service.CurrentServerToLocalExchangeRate);
                service.SetCurrentCurrency("USD");
                // 1.1111 matches 1 / 0.9, the reciprocal of the USD-to-EUR rate in the Canadian
                // test, compared to four places.
                Assert.Equal(1.1111, service.CurrentServerToLocalExchangeRate, 4);
            }
        }

        /// <summary>
        /// Registers a list-only product with no package. scoreCounts is read in Score, Count
        /// pairs: 5, 2, 3, 1 becomes two ratings, score 5 counted twice and score 3 once. A
        /// trailing odd value is dropped by the i + 1 &lt; Length test.
        /// </summary>
        private void PublishListed(int id, string name, string category, string genre, int sales, params int[] scoreCounts)
        {
            var ratings = new JArray();
            for (int i = 0; i + 1 < scoreCounts.Length; i += 2)
                ratings.Add(new JObject { ["Score"] = scoreCounts[i], ["Count"] = scoreCounts[i + 1] });
            fixture.Server.Area<VRArea>().SetProduct(new JObject
            {
                ["ID"] = id, ["Name"] = name, ["Categories"] = new JArray(category), ["Genres"] = new JArray(genre),
                ["Platforms"] = new JArray("PC", "Windows"), ["Sales"] = sales, ["Ratings"] = ratings
            });
        }

        /// <summary>
        /// The All VR page's query as AllVRProductViewModels sends it (its ProductViewModels need a weak-event method
        /// Mono lacks): every genre and category is the enums' default value unless some are chosen.
        /// </summary>
        private static async Task<int[]> AllVRIds(string key, ProductOrders order,
            ProductCategories category = default(ProductCategories), ProductGenres genre = default(ProductGenres))
        {
            using (var client = VRService.Default.GetClient())
            {
                // Asks for the first page of up to 20 items, with no group, no device filter and
                // only the PC platform. The key is each test's own name prefix, which keeps other
                // tests' products on the shared server out of the result.
                var page = await client.GetProductsAsync(0, 20, key, ProductGroups.None, new[] { category },
                    new System.Collections.Generic.Dictionary<int, System.Collections.Generic.IEnumerable<int>>(), order, new[] { ProductPlatforms.PC }, new[] { genre });
                return page.Products.Select(p => p.ID).ToArray();
            }
        }

        [Fact]
        public async Task TheDefaultVRListShowsEveryCategoryAndOneCategoryCanBeChosen()
        {
            PublishListed(611, "Allcat Game", "Games", "Action", 1);
            PublishListed(612, "Allcat Tool", "Applications", "Action", 2);

            // Name order puts "Allcat Game" before "Allcat Tool".
            Assert.Equal(new[] { 611, 612 }, await AllVRIds("Allcat", ProductOrders.Name));
            Assert.Equal(new[] { 611 }, await AllVRIds("Allcat", ProductOrders.Name, ProductCategories.Games));
        }

        [Fact]
        public async Task VRProductsAreSortedAndFilteredByGenre()
        {
            PublishListed(621, "Sortgen A", "Games", "Action", 10, 5, 2, 3, 1);
            PublishListed(622, "Sortgen B", "Games", "Action", 50, 4, 1);
            PublishListed(623, "Sortgen C", "Games", "Sports", 99, 5, 1);

            // With Action only and sales order, 622 (50 sales) comes before 621 (10), and 623, a
            // Sports product, is dropped.
            Assert.Equal(new[] { 622, 621 }, await AllVRIds("Sortgen", ProductOrders.SalesWeek, genre: ProductGenres.Action));
            // 13 points over 3 ratings come before 4 over 1
            Assert.Equal(new[] { 621, 622 }, await AllVRIds("Sortgen", ProductOrders.Rating, genre: ProductGenres.Action));
            // With no genre chosen, all three come back by sales: 99, 50, 10.
            Assert.Equal(new[] { 623, 622, 621 }, await AllVRIds("Sortgen", ProductOrders.SalesWeek));
        }

        [Fact]
        public async Task AUsersDevicesAreAddedAndListedAndFeedbackIsSent()
        {
            using (new UserLocale("en_US.UTF-8"))
            {
                var area = fixture.Server.Area<VRArea>();
                var service = new VRService();
                await service.RemoteInitAsync();
                // Picks a device the user doesn't own yet, so adding it is a visible change even
                // if other tests already added devices.
                var device = service.AllDevices.First(d => service.UserDevices.All(u => u.ID != d.ID));

                using (var client = service.GetClient())
                {
                    // Both steps are needed. The post records the device on the server, which the
                    // second service below reads back, and AddUserDevice updates this service's
                    // own list.
                    await client.PostUserDeviceAsync(device.ID);
                    service.AddUserDevice(device);
                    await client.PostDeviceFeedbackAsync("Headset Three", string.Empty, "Not listed yet");
                }
                Assert.Contains(service.UserDevices, d => d.ID == device.ID);
                // A second service initialised from scratch shows the device was stored on the
                // server, not only in the first service's memory.
                var again = new VRService();
                await again.RemoteInitAsync();
                Assert.Contains(again.UserDevices, d => d.ID == device.ID);
                // The last entry is taken because feedback from other tests may already be
                // recorded.
                var feedback = area.Feedback.Last();
                Assert.Equal("Headset Three", (string)feedback["Name"]);
                Assert.Equal(service.UserID, (string)feedback["User"]);
            }
        }

        [Fact]
        public async Task RemoteInitialisationFailsWhileTheStoreIsDownAndIsTriedAgain()
        {
            using (new UserLocale("en_US.UTF-8"))
            {
                var settings = ServiceSettings.Default;
                // Binding port 0 lets the OS pick a free port. Stopping the listener at once
                // leaves an address where nothing listens, so connections to it fail.
                var closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                int port = ((IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
                var service = new VRService();
                // The address is changed after the service is built, and the same service later
                // succeeds with the restored address, so RemoteInitAsync reads it at call time.
                settings["VRServerApiAddress"] = "http://127.0.0.1:" + port + "/";
                try
                {
                    await Assert.ThrowsAsync<HttpRequestException>(() => service.RemoteInitAsync());
                    Assert.Equal(VRServiceStatuses.NotInitialized, service.RemoteStatus);
                    Assert.Empty(service.AllDevices);
                }
                finally
                {
                    // Restored in finally so a failing assert can't leave later tests aimed at the
                    // closed port. The same service is then retried, which shows a failed
                    // RemoteInitAsync leaves it able to try again.
                    settings["VRServerApiAddress"] = fixture.Server.BaseAddress;
                }
                await service.RemoteInitAsync();
                Assert.Equal(VRServiceStatuses.Initialized, service.RemoteStatus);
                Assert.NotEmpty(service.AllDevices);
            }
        }

        /// <summary>The VR tab's frame: records whether it was sent to its home page.</summary>
        private sealed class NavigationView : IVRNavigationView
        {
            /// <summary>
            /// volatile because GoHome may run on another thread while GoesHome polls the flag.
            /// </summary>
            public volatile bool WentHome;
            public void StateToInitializing() { }
            public void StateToInitialized() { }
            public void StateToInitializingFailed(string textKey) { }
            public void StateRegionFailed(string textKey) { }
            public void Refresh() { }
            public void GoHome() { WentHome = true; }
        }

        /// <summary>
        /// Shows the tab through ViewLoad and waits up to 600 × 50 ms, 30 seconds, for GoHome. It
        /// always unloads afterwards, so the view is detached before the next call reuses the
        /// navigation.
        /// </summary>
        private static async Task<bool> GoesHome(VMVRNavigation navigation)
        {
            var view = new NavigationView();
            navigation.ViewLoad(view);
            for (int i = 0; i < 600 && !view.WentHome; i++)
                await Task.Delay(50);
            navigation.ViewUnload();
            return view.WentHome;
        }

        [Fact]
        public async Task TheVRTabShownAgainGoesHomeWithTheServiceInitialised()
        {
            using (new UserLocale("en_US.UTF-8"))
            {
                var navigation = new VMVRNavigation();
                // The second showing finds VRService.Default already initialised and must still go
                // home.
                Assert.True(await GoesHome(navigation));
                Assert.Equal(VRServiceStatuses.Initialized, VRService.Default.RemoteStatus);
                Assert.True(await GoesHome(navigation));
                navigation.Cleanup();
            }
        }
    }
}
