/*
 * Checks that the generated Avro records for usage events survive a binary write and read through
 * their own schemas. RoundTrip encodes a record into a memory stream, rewinds the stream and
 * decodes it again. The test then compares the fields read back, including the enum fields and one
 * left unset.
 */
using System.IO;
using Avro.IO;
using Avro.Specific;
using Ixtelin.Evnelia.Model.BigData;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Model
{
    public class BigDataRecordTests
    {
        /// <summary>
        /// The writer and the reader get the record's own schema, so no schema resolution happens
        /// between them. Passing default(T) as the reuse object makes the reader build a fresh
        /// instance.
        /// </summary>
        private static T RoundTrip<T>(T record) where T : ISpecificRecord
        {
            var stream = new MemoryStream();
            new SpecificDatumWriter<T>(record.Schema).Write(record, new BinaryEncoder(stream));
            // Without rewinding, the decoder would start past the bytes just written.
            stream.Position = 0;
            return new SpecificDatumReader<T>(record.Schema, record.Schema).Read(default(T), new BinaryDecoder(stream));
        }

        [Fact]
        public void UsageRecordsWriteAndReadBackThroughTheirSchemas()
        {
            // Enum fields and read-back both find the C# types by the schema's full names.
            Profile profile = RoundTrip(new Profile { Timestamp = "t", NickName = "nick", Age = 30, Gender = Genders.Female, Language = "fr", ActionType = ProfileActionTypes.Init });
            Assert.Equal("nick", profile.NickName);
            Assert.Equal(30, profile.Age);
            Assert.Equal(Genders.Female, profile.Gender);
            Assert.Equal(ProfileActionTypes.Init, profile.ActionType);
            // City was never set, and it is written and read back as null.
            Assert.Null(profile.City);

            LaunchGame launch = RoundTrip(new LaunchGame { GameName = "Quake", StartTime = "s", EndTime = "e", Mechanism = GameLaunchingMechanisms.SystrayMiniWindow });
            Assert.Equal("e", launch.EndTime);
            Assert.Equal(GameLaunchingMechanisms.SystrayMiniWindow, launch.Mechanism);

            ClientManager client = RoundTrip(new ClientManager { Timestamp = "t", Name = "Steam", ActionType = ClientManagerActionTypes.Cancel });
            Assert.Equal("Steam", client.Name);
            Assert.Equal(ClientManagerActionTypes.Cancel, client.ActionType);

            // Shortcut keys travel as plain comma-separated text and are compared verbatim after
            // the trip.
            GameCasterShortcutKeyConfig keys = RoundTrip(new GameCasterShortcutKeyConfig { ShowHideWebcamShortcutKey = "87,1,0,0", ShowHideBRBShortcutKey = "66,0,1,0" });
            Assert.Equal("87,1,0,0", keys.ShowHideWebcamShortcutKey);
            Assert.Equal("66,0,1,0", keys.ShowHideBRBShortcutKey);

            Restore restore = RoundTrip(new Restore { Timestamp = "t", GameName = "Quake", ActionType = RestoreTypes.ManuallyViaSystray });
            Assert.Equal(RestoreTypes.ManuallyViaSystray, restore.ActionType);
        }
    }
}
