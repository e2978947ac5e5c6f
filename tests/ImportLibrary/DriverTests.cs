/*
 * Writes a DriverData.db XML with three entries: the first loaded kernel module, listed with a far
 * higher version; the second, listed with 0.0; and a name that is not loaded. A scan is expected
 * to report only the first module, with its new version, date, download link and current version.
 * After FreeModule, a scan answers IsNotinitialized with no list.
 */
using System.IO;
using System.Linq;
using Ixtelin.Evnelia.ImportLibrary;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    public class DriverTests
    {
        [Fact]
        public void ScanReportsTheLoadedDriversWithANewerVersion()
        {
            string dir = NativeTestHelper.NewDirectory();
            // The first two module names in sorted order from /sys/module; the test needs at least
            // two loaded modules.
            var modules = Directory.GetDirectories("/sys/module").Select(Path.GetFileName).OrderBy(m => m).Take(2).ToArray();
            File.WriteAllText(Path.Combine(dir, "DriverData.db"),
                "<DriverCollection>" +
                "<Driver><Name>" + modules[0] + "</Name><NewVersion>99999.1</NewVersion><NewDate>2024-05-01</NewDate>" +
                "<Describe>Faster</Describe><DownloadURL>http://127.0.0.1/get?id=1&amp;os=linux</DownloadURL></Driver>" +
                "<Driver><Name>" + modules[1] + "</Name><NewVersion>0.0</NewVersion></Driver>" +
                "<Driver><Name>no_such_driver_here</Name><NewVersion>99999.1</NewVersion></Driver>" +
                "</DriverCollection>");
            var controller = new DriverController();
            // The service hands the path over with a Windows separator.
            Assert.Equal(NativeOperateResult.Success, controller.InitModule(dir + @"\DriverData.db", path => { }));

            // Reads the database given at init and compares it with the loaded modules.
            var result = controller.ScanDrivers();

            Assert.Equal(NativeOperateResult.Success, result.Item1);
            var driver = Assert.Single(result.Item2);
            Assert.Equal(modules[0], driver.Name);
            Assert.Equal("99999.1", driver.NewVersion);
            Assert.Equal("2024-05-01", driver.NewDate);
            // The &amp; written in the XML comes back as a plain &.
            Assert.Equal("http://127.0.0.1/get?id=1&os=linux", driver.DownloadURL);
            // OldVersion comes from the loaded module, not from the file, so only its presence is
            // checked.
            Assert.False(string.IsNullOrEmpty(driver.OldVersion));

            Assert.Equal(NativeOperateResult.Success, controller.FreeModule());
            var freed = controller.ScanDrivers();
            Assert.Equal(NativeOperateResult.IsNotinitialized, freed.Item1);
            Assert.Null(freed.Item2);
        }
    }
}
