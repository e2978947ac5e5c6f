/*
 * Tests TweakService against a registry key and a tweaks database that each test builds itself.
 * xUnit makes a new instance per test, so the constructor writes the database to TweakDBFilePath
 * and removes any backup. It then creates a unique key under HKEY_CURRENT_USER holding
 * MenuShowDelay = "400", and Dispose deletes the key, database and backup. The tests apply
 * recommended or expert values, check the registry through Value, and then restore either the
 * values saved before or the defaults in the database.
 */
using System;
using System.IO;
using System.Linq;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.Helper;
using Microsoft.Win32;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.SystemTools
{
    /// <summary>Tweaks over Mono's file-backed registry, from a tweaks database of two entries.</summary>
    [Collection("SystemTools")]
    public class TweakServiceTests : IDisposable
    {
        /// <summary>
        /// A GUID in the key keeps each test's values apart from any other test or run.
        /// </summary>
        private readonly string keyPath = @"Software\IxtelinTests\" + Guid.NewGuid().ToString("N");
        private readonly string dbPath = ConstantResource.TweakDBFilePath.Replace('\\', '/');
        private readonly string backupPath = ConstantResource.TweakBackupFilePath.Replace('\\', '/');

        public TweakServiceTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            // MenuDelay is a string with default "400" and recommended "100"; NoThrottle is a
            // DWORD with no default and recommended 4294967295.
            var tweaks = new TweakCollection
            {
                new Tweak { Code = "MenuDelay", Describe = "Menu delay", ValueType = (int)RegistryValueKind.String,
                    ValueName = @"HKEY_CURRENT_USER\" + keyPath + @"\MenuShowDelay", ValueDefault = "400", ValueRecom = "100" },
                new Tweak { Code = "NoThrottle", Describe = "Network throttling", ValueType = (int)RegistryValueKind.DWord,
                    ValueName = @"HKEY_CURRENT_USER\" + keyPath + @"\NetworkThrottlingIndex", ValueDefault = "", ValueRecom = "4294967295" }
            };
            XmlHelper.Serialize(dbPath, tweaks);
            // Removing the backup means an undo can only restore values captured during this test.
            File.Delete(backupPath);
            using (var key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key.SetValue("MenuShowDelay", "400", RegistryValueKind.String);
            }
        }

        public void Dispose()
        {
            // false means no exception if the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
            File.Delete(dbPath);
            File.Delete(backupPath);
        }

        private object Value(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                // GetValue gives null for a missing value, which the Assert.Null checks rely on.
                return key.GetValue(name);
            }
        }

        [Fact]
        public void Recommended_tweaks_apply_and_undo_restores_the_values_before()
        {
            var service = new TweakService();
            var items = service.GetTweakItemsAsync().Result;
            Assert.Equal(OperateResult.Success, items.Item1);
            var delay = items.Item2.Single(i => i.Code == "MenuDelay");
            Assert.Equal("400", delay.ValueDefault);
            Assert.Equal("100", delay.RecommendValue);
            Assert.False(service.CheckIsOptimized());

            Assert.Equal(OperateResult.Success, service.StartTweak(items.Item2, false));
            Assert.Equal("100", Value("MenuShowDelay"));
            // The DWORD is read back as an Int32, so 4294967295 is compared as -1.
            Assert.Equal(-1, Value("NetworkThrottlingIndex")); // 0xFFFFFFFF as a DWORD
            Assert.True(service.CheckIsOptimized());
            // After applying, each item's current value equals its recommended value.
            Assert.All(service.GetTweakItemsAsync().Result.Item2, i => Assert.Equal(i.RecommendValue, i.ValueDefault));

            Assert.Equal(OperateResult.Success, service.RestoreToIxtelinDefault());
            Assert.Equal("400", Value("MenuShowDelay"));
            // NetworkThrottlingIndex had no value before the tweak, so the undo removes it instead
            // of writing one.
            Assert.Null(Value("NetworkThrottlingIndex"));
            Assert.False(service.CheckIsOptimized());
        }

        [Fact]
        public void Expert_values_are_saved_applied_and_windows_defaults_restored()
        {
            var service = new TweakService();
            var delay = service.GetTweakItemsAsync().Result.Item2.Single(i => i.Code == "MenuDelay");
            Assert.Equal("400", delay.ValueNew);
            // An expert value replaces the current "400" and is saved with SetTweakItem before
            // anything is applied.
            delay.ValueNew = "0";
            Assert.Equal(OperateResult.Success, service.SetTweakItem(delay));

            var items = service.GetTweakItemsAsync().Result.Item2.ToList();
            Assert.Equal("0", items.Single(i => i.Code == "MenuDelay").ValueNew);
            // true applies the saved expert values; NoThrottle, with no expert value set, is not
            // written and stays absent.
            Assert.Equal(OperateResult.Success, service.StartTweak(items, true));
            Assert.Equal("0", Value("MenuShowDelay"));
            Assert.Null(Value("NetworkThrottlingIndex"));

            var imported = new TweakItems { new TweakItem { Code = "NoThrottle", ValueNew = "10" } };
            Assert.Equal(OperateResult.Success, service.ImportTweaksToDB(imported));
            Assert.Equal("10", service.GetTweakItemsAsync().Result.Item2.Single(i => i.Code == "NoThrottle").ValueNew);
            // An import naming a code absent from the database is rejected with InvalidParams.
            Assert.Equal(OperateResult.InvalidParams, service.ImportTweaksToDB(new TweakItems { new TweakItem { Code = "Unknown" } }));

            Assert.Equal(OperateResult.Success, service.RestoreToWindowsDefault());
            // Windows defaults come from the database: "400" for MenuShowDelay and no value for
            // NetworkThrottlingIndex.
            Assert.Equal("400", Value("MenuShowDelay"));
            Assert.Null(Value("NetworkThrottlingIndex"));
            Assert.False(service.CheckIsOptimized());
        }
    }
}
