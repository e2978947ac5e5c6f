/*
 * Pins small rules of the model's helpers: language codes mapped in both directions, the text of a
 * caster shortcut key, the device fingerprint, AppConfig cloning and the text form of
 * GameSaveSyncInfo. Each test calls the helpers directly and shares no state with the others.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Model.Gamecast;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Utilities;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Model
{
    public class ModelRulesTests
    {
        [Fact]
        public void LanguageCodesMapOntoLanguagesAndFallBackToEnglish()
        {
            Assert.Equal(LanguageType.pt_BR, "pt-BR".ToLanguage());
            // Aliases are accepted besides plain codes: a script subtag gives zh_TW, and kr gives
            // ko.
            Assert.Equal(LanguageType.zh_TW, "zh-Hant".ToLanguage());
            Assert.Equal(LanguageType.ko, "kr".ToLanguage());
            // Matching is exact: another case or a region code is English.
            Assert.Equal(LanguageType.en, "DE".ToLanguage());
            Assert.Equal(LanguageType.en, "fr-FR".ToLanguage());
            // A CultureInfo is handled differently from a string: fr-CA as a culture gives fr,
            // while the string fr-FR above falls back to English.
            Assert.Equal(LanguageType.fr, new CultureInfo("fr-CA").ToLanguage());
            Assert.Equal("pt-BR", LanguageType.pt_BR.ToLanguageName());
            // ToLanguageName also takes an object holding the enum's underscore name, and it
            // returns the hyphenated code.
            Assert.Equal("zh-CN", ((object)"zh_CN").ToLanguageName());
            // ToCultureName goes the other way, from a hyphen to an underscore.
            Assert.Equal("pt_BR", new CultureInfo("pt-BR").ToCultureName());
        }

        [Fact]
        public void ShortcutTextListsModifiersInOrderAndNeedsFourFields()
        {
            // The key itself is named through WPF's KeyInterop, which Mono lacks: key code 0 (none) here.
            Assert.Equal("Ctrl+Alt+Shift", GameCasterShortcutKeyHelper.GetShortcutKeyText("0,1,1,1"));
            // A key field that is not a number still yields the modifier text; here only the third
            // field, the Alt flag, is set.
            Assert.Equal("Alt", GameCasterShortcutKeyHelper.GetShortcutKeyText("x,0,1,0"));
            // Three fields are too few, so the text is empty; null input also gives the empty
            // string.
            Assert.Equal(string.Empty, GameCasterShortcutKeyHelper.GetShortcutKeyText("116,1,0"));
            Assert.Equal(string.Empty, GameCasterShortcutKeyHelper.GetShortcutKeyText(null));
        }

        [Fact]
        public void DeviceFingerprintEncodesTheMachineIdentity()
        {
            MachineID id = SystemInfo.GetMachineID();
            // The fingerprint is the Base64 of UTF-8 text made of the MAC address, the volume
            // serial and the OS id joined by underscores. It is decoded here and compared with the
            // machine ID read directly.
            string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(MachineIDHelper.GetDeviceFingerPrint()));
            Assert.Equal(string.Format("{0}_{1}_{2}", id.MacAddress, id.VolumeSerialNumber, id.SystemOSId), decoded);
        }

        [Fact]
        public void AppConfigCloneKeepsEverySetting()
        {
            var config = new AppConfig { StartWithWindows = true, AutoSignIn = true, UserAccount = "a@b.example", AppRunTimes = 3, AppVersion = "1.2", LatestAvroUploadTimeUtc = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
            AppConfig clone = config.Clone();

            Assert.NotSame(config, clone);
            // This passes while NotSame holds only if AppConfig compares by value, so the clone
            // must be a separate object with the compared settings copied.
            Assert.Equal(config, clone);
            // The UTC upload time is checked on its own, so the test does not depend on whether
            // equality covers it.
            Assert.Equal(config.LatestAvroUploadTimeUtc, clone.LatestAvroUploadTimeUtc);
        }

        [Fact]
        public void SyncInfoWithoutTimesReadsBackItsOwnText()
        {
            // The two null arguments are the file and sync times, and parsing ToString's text must
            // bring them back as null.
            var info = new GameSaveSyncInfo("u1", "Space", null, "now", null, "UTC", 10, "md5");
            var back = new GameSaveSyncInfo(info.ToString());

            Assert.Null(back.FileLastModifyTimeUTC);
            Assert.Null(back.SyncedSavesTime);
            Assert.Equal("Space", back.GameName);
        }
    }
}
