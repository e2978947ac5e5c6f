/*
 * Checks that the packet serialization helpers round-trip a GameSettings object, and that a
 * contract mismatch throws while unreadable bytes come back as a plain object.
 */
using System;
using System.Runtime.Serialization;
using Ixtelin.GameScannerCommon;
using Xunit;

namespace Ixtelin.Evnelia.Tests.GameScannerCommon
{
    public class CommonTests
    {
        [Fact]
        public void PacketDataRoundTripsThroughTheSerializationHelpers()
        {
            // Sets a string, a GUID, a bool and a number, so each kind of member is checked after
            // the round trip.
            var settings = new GameSettings { INFO_DisplayName = "Quake", INFO_EntryGUID = Guid.NewGuid(), ATT_IsFavorite = true, ATT_UserTotalPlayedTime = 42 };

            // The type argument names the contract used to write the bytes; the same type must be
            // given to read them back.
            byte[] data = Common.SerializeObject2Bytes(typeof(GameSettings), settings);
            var back = (GameSettings)Common.DeserializeBytes2Object(typeof(GameSettings), data);

            Assert.Equal(settings.INFO_DisplayName, back.INFO_DisplayName);
            Assert.Equal(settings.INFO_EntryGUID, back.INFO_EntryGUID);
            Assert.True(back.ATT_IsFavorite);
            Assert.Equal(42, back.ATT_UserTotalPlayedTime);
        }

        [Fact]
        public void BadInputEndsInsteadOfRetryingForever()
        {
            // An object of another contract fails at once instead of retrying the same write forever.
            Assert.Throws<SerializationException>(() => Common.SerializeObject2Bytes(typeof(GameInfo), new GameLastPlayedInfo()));
            // Three arbitrary bytes do not throw; the result is exactly an object instance, which
            // callers must check for before casting.
            Assert.IsType<object>(Common.DeserializeBytes2Object(typeof(GameInfo), new byte[] { 1, 2, 3 }));
        }
    }
}
