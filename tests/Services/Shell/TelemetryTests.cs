/*
 * Tests the telemetry paths against the test server. DCSService writes detect-module events to a
 * cache directory, and the next session uploads them to the TelemetryArea once the last upload
 * time is old enough. DataTrackingService sends heartbeat records to the DataTrackingStreamArea.
 * The two helpers simulate a first start and a later start with a different user, each calling
 * DCSService.Initlize before Start. Uploads run in the background, so the tests poll the server up
 * to 200 times at 50 ms, about 10 s, before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avro.File;
using Avro.Generic;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.DataTracking;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Storage;
using Ixtelin.Stubs.Servers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    [Collection("Shell")]
    public class TelemetryTests : IClassFixture<ShellFixture>
    {
        private readonly ShellFixture fixture;

        public TelemetryTests(ShellFixture fixture)
        {
            this.fixture = fixture;
        }

        private static async Task<IxtelinUser> SignInAsync()
        {
            var accounts = new AccountService();
            string account = ShellFixture.NewAccount();
            await accounts.CreateNewAccountAsync(account, "password-1");
            await accounts.LoginAsync(account, "password-1", false);
            // The user is read back from MainStorage after login, because that is where the
            // ServerID and ServerToken used by the services are found.
            return MainStorage.Instance.CurrentUser;
        }

        // A first start: no cached records, a new user signed in and telemetry started for them.
        private static async Task<IxtelinUser> StartFirstSessionAsync()
        {
            // Clearing the cache stops records from an earlier test being uploaded with this one
            // and changing the expected record list.
            if (Directory.Exists(ConstantResource.DCSCacheDirectory))
            {
                Directory.Delete(ConstantResource.DCSCacheDirectory, true);
            }
            // A new AppConfig leaves LatestAvroUploadTimeUtc unset, so the first test can later
            // prove that an upload set it.
            DataRepository.Default["AppConfig"] = new AppConfig { AppVersion = "5.2.0.100" };
            IxtelinUser first = await SignInAsync();
            DCSService.Initlize(first.ServerID, first.ServerToken);
            DCSService.Start();
            return first;
        }

        // The next start, after the upload interval, with another user signed in.
        private static async Task<IxtelinUser> StartNextSessionAsync()
        {
            (DataRepository.Default["AppConfig"] as AppConfig).LatestAvroUploadTimeUtc = DateTime.UtcNow.AddHours(-25);
            // A second account makes the upload's uid (the second user) distinguishable from the
            // uid stored inside the file (the first user).
            IxtelinUser second = await SignInAsync();
            DCSService.Initlize(second.ServerID, second.ServerToken);
            DCSService.Start();
            return second;
        }

        [Fact]
        public async Task RecordsOfASessionAreWrittenAndUploadedForTheirUserAtTheNextStart()
        {
            IxtelinUser first = await StartFirstSessionAsync();
            // One Install and one Cancel make two records in this order, which are expected back
            // as "Steam", "Origin".
            DCSService.GetDetectModule<IClientManagerDetectModule>().Install("Steam");
            DCSService.GetDetectModule<IClientManagerDetectModule>().Cancel("Origin");
            await DCSService.Stop();

            IxtelinUser second = await StartNextSessionAsync();
            TelemetryArea sink = fixture.Server.Area<TelemetryArea>();
            TelemetryArea.Upload upload = null;
            // Up to 200 polls of 50 ms each, about 10 s, stopping as soon as the ClientManager
            // file arrives.
            for (int i = 0; i < 200 && upload == null; i++)
            {
                upload = sink.Uploads.FirstOrDefault(u => u.FileName == "ClientManager.avro");
                await Task.Delay(50);
            }
            await DCSService.Stop();

            Assert.NotNull(upload);
            // The upload is sent under the user signed in now, while the file's "ixtelin.uid"
            // metadata keeps the user who produced the records.
            Assert.Equal(second.ServerID, upload.Uid);
            using (IFileReader<GenericRecord> reader = DataFileReader<GenericRecord>.OpenReader(new MemoryStream(upload.Content)))
            {
                Assert.Equal(first.ServerID, reader.GetMetaString("ixtelin.uid"));
                List<GenericRecord> records = reader.NextEntries.ToList();
                Assert.Equal(new[] { "Steam", "Origin" }, records.Select(r => (string)r["Name"]));
            }
            Assert.NotNull((DataRepository.Default["AppConfig"] as AppConfig).LatestAvroUploadTimeUtc);
        }

        [Fact]
        public async Task RecordsStayOnDiskWhenTheirMergedFileCannotBeRead()
        {
            IxtelinUser first = await StartFirstSessionAsync();
            DCSService.GetDetectModule<IWindowDetectModule>().MaximumViaMainUI();
            await DCSService.Stop();
            // The path names a merged folder for the first user; a Window.avro there holding plain
            // text cannot be read as Avro.
            string merged = ConstantResource.DCSCacheDirectory + "merged_" + first.ServerID + "\\m_Window\\";
            Directory.CreateDirectory(merged);
            File.WriteAllText(merged + "Window.avro", "not avro");

            IxtelinUser second = await StartNextSessionAsync();
            TelemetryArea sink = fixture.Server.Area<TelemetryArea>();
            // Waits until the second user's Window.avro upload shows up, or about 10 s, before
            // stopping.
            for (int i = 0; i < 200 && !sink.Uploads.Any(u => u.Uid == second.ServerID && u.FileName == "Window.avro"); i++)
            {
                await Task.Delay(50);
            }
            await DCSService.Stop();

            // The test expects the records to still be on disk under this path after the
            // unreadable merged file was met.
            Assert.True(File.Exists(merged + "Window\\Window.avro"));
        }

        [Fact]
        public async Task HeartbeatPutsAFirstRecordOnTheStreamUnderTheSignedInUser()
        {
            IxtelinUser user = await SignInAsync();
            // Sends at once instead of waiting for the heartbeat timer.
            DataTrackingService.Default.SendHeartbeatImmediately();
            DataTrackingStreamArea stream = fixture.Server.Area<DataTrackingStreamArea>();
            DataTrackingStreamArea.Record record = null;
            for (int i = 0; i < 200 && record == null; i++)
            {
                // Records are keyed by the user's ServerID, so this picks the heartbeat of this
                // test's user.
                record = stream.Records.FirstOrDefault(r => r.PartitionKey == user.ServerID);
                await Task.Delay(50);
            }

            Assert.NotNull(record);
            Assert.Equal("cortex-production", record.StreamName);
            JObject sent = JObject.Parse(record.Data);
            Assert.Equal(user.ServerID, (string)sent["uuid"]);
            // The first heartbeat of a user carries the type "first".
            Assert.Equal("first", (string)sent["data"]["type"]);
        }
    }
}
