/*
 * Gathers what the game scanner and its clients must agree on: a shared name, a packet header
 * layout, the command, error and list codes, and the data-contract classes sent as payload.
 * SerializeObject2Bytes and DeserializeBytes2Object turn any contract type into XML bytes and back
 * with DataContractSerializer. A round trip works only when both calls get the same Type. The PKT_
 * constants fix where the type byte, command ID and length sit, so serialized bytes belong after a
 * seven-byte header.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// Holds only static members and nested enums, so code outside this class names the enums as
    /// Common.RzGSPacketCmdID and so on.
    /// </summary>
    public class Common
    {
        #region Shared for Game Scanner and Clients
        /// <summary>
        /// Declared static readonly rather than const, so other assemblies read the value at run
        /// time instead of copying it into themselves when they are built.
        /// </summary>
        public static readonly string PipeName = "GameScannerPipe";
        /// <summary>
        /// Builds the serializer for objType, not for obj.GetType(), so obj must be that type or
        /// one the contract already knows. InvalidOperationException and its subclasses become a
        /// null return, so callers must check for null before sending. Any other exception reaches
        /// the caller.
        /// </summary>
        public static byte[] SerializeObject2Bytes(Type objType, object obj)
        {
            try
            {
                byte[] retVal;
                using (MemoryStream msSerializer = new MemoryStream())
                {
                    DataContractSerializer serializer = new DataContractSerializer(objType);
                    serializer.WriteObject(msSerializer, obj);
                    // ToArray copies exactly the written bytes, so the array length is the
                    // serialized size with no spare buffer space after it.
                    retVal = msSerializer.ToArray();
                }
                return retVal;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
        //-------------------------------------------------------------------------------
        public static object DeserializeBytes2Object(Type objType, byte[] source)
        {
            // Reads one object of objType from the whole of source. A failed read never returns
            // null: result starts as a plain object and is replaced only on success. Callers must
            // therefore test the result's type with as or is rather than compare it with null.
            DataContractSerializer serializer = new DataContractSerializer(objType);
            object result = new object();

            // A null source makes the MemoryStream constructor throw before the try block is
            // entered, so that exception reaches the caller instead of being logged.
            using (MemoryStream msSerialier = new MemoryStream(source))
            {
                try
                {
                    result = serializer.ReadObject(msSerialier);
                }
                catch (Exception e)
                {
                    // Every exception from ReadObject is written to the console and swallowed
                    // here. That includes malformed XML and a root element that does not match
                    // objType.
                    Console.WriteLine("Deserializer - blew up: " + e.ToString());
                }
            }
            return result;
        }
        #endregion


        #region Shared for Ixtelin Client
        /// <summary>
        /// Byte-sized so that each value fits the single byte at PKT_TYPE_LOC.
        /// </summary>
        public enum RzGSPacketType : byte
        {
            GS_TYPE_REQUEST = 0,
            GS_TYPE_RESPONSE = 1,
            GS_TYPE_EVENT = 2,
        };

        /// <summary>
        /// Values are ushort, filling the two bytes from PKT_CMDID_LOC up to PKT_LENGTH_LOC. The
        /// leading hex digit groups the commands: 0x1xxx configuration and scanning, 0x2xxx
        /// game-list operations, 0x3xxx per-game get/set, 0x4xxx the members ending in _EVENT, and
        /// 0x5xxx folder, file-name and utility queries.
        /// </summary>
        public enum RzGSPacketCmdID : ushort
        {
            GS_CONFIG = 0x1000,
            GS_START_SCAN = 0x1001,
            GS_STOP_SCAN = 0x1002,
            GS_DISABLE_UPDATE = 0x1003,
            GS_ENABLE_UPDATE = 0x1004,
            GS_CONFIG_SET_USER = 0x1005,
            GS_START_EXT_SCAN = 0x1006,

            GS_GET_LGL = 0x2000,
            GS_GET_UGL = 0x2001,
            GS_ADD_GAME_TO_UGL = 0x2002,     
            GS_ADD_GAME_TO_UGL_EX = 0x2003,
            GS_REMOVE_GAME_IN_UGL = 0x2004,
            GS_REMOVE_GAME_IN_UGL_EX = 0x2005,
            GS_CLEAR_UGL = 0x2006,
            GS_CLEAR_UGL_EX = 0x2007,
            GS_REMOVE_GAME_IN_LGL = 0x2008,
            GS_CLEAR_LGL = 0x2009,
            GS_ADD_DETECTED_GAME = 0x200a,
            GS_LOAD_LGL = 0x200b,
            GS_SAVE_LGL = 0x200c,
            GS_MERGE_UGL = 0x200d,
            GS_MERGE_GSL = 0x200e,

            GS_SET_FAVORITE_STATE = 0x3000,
            GS_GET_FAVORITE_STATE = 0x3001,
            GS_SET_OVERLAY_STATE = 0x3002,
            GS_SET_OVERLAY_STATE_EX = 0x3003,
            GS_GET_OVERLAY_STATE = 0x3004,
            GS_SET_HWBOOST_STATE = 0x3005,
            GS_GET_HWBOOST_STATE = 0x3006,
            GS_SET_ALIAS = 0x3007,
            GS_GET_ALIAS = 0x3008,
            GS_GET_GETGAMEEXTINFO = 0x3009,
            GS_SET_HIDDEN_STATE = 0x300a,
            GS_GET_HIDDEN_STATE = 0x300b,
            GS_SET_INTERACT_TIME = 0x300c,
            GS_GET_INTERACT_TIME = 0x300d,
            GS_SET_LASTPLAYEDGAME = 0x300e,
            GS_GET_LASTPLAYEDGAME = 0x300f,
            GS_SET_LAUNCHPARAMETERS = 0x3010,
            GS_SET_WORKINGDIRECTORY = 0x3011,
            GS_GET_WORKINGDIRECTORY = 0x3012,
            GS_GETGAMESIGNATURE = 0x3013,
            GS_GETMASTERGAMELISTVERSION = 0x3014,
            GS_GETMASTERGAMELISTEXTVERSION = 0x3015,
            GS_GET_USERLASTINTERACT_TIME = 0x3016,
            GS_SET_USERLASTINTERACT_TIME = 0x3017,
            GS_GET_USERLAUNCHPARAMETERS = 0x3018,
            GS_SET_USERLAUNCHPARAMETERS = 0x3019,
            GS_GET_USERTOTALPLAYEDTIME = 0x301A,
            GS_SET_USERTOTALPLAYEDTIME = 0x301B,
            GS_SETTINGS_CLEARGAMESETTINGS = 0x301C,
            GS_SETTINGS_GETGAMESETTINGS = 0x301D,
            GS_SETTINGS_REMOVEGAMESETTINGS = 0x301E,
            GS_UPDATE_GAMEPARAMETERS = 0x301F,

            GS_SCAN_FINISH_EVENT = 0x4000,
            GS_GAME_STARTED_EVENT = 0x4001,
            GS_GAME_STOPPED_EVENT = 0x4002,
            GS_LGL_UPDATED_EVENT = 0x4003,
            GS_LGL_XML_UPDATED_EVENT = 0x4004,
            GS_UGL_XML_UPDATED_EVENT = 0x4005,
            GS_MGL_XML_UPDATED_EVENT = 0x4006,
            GS_FILE_DOWNLOAD_COMPLETE_EVENT = 0x4007,
            GS_UPDATE_CHECKING_COMPLETE_EVENT = 0x4008,
            GS_SETTINGS_LIST_UPDATE_EVENT = 0x4009,
            GS_LOL_START_EVENT = 0x400a,
            GS_LOL_STOP_EVENT = 0x400b,
            GS_GAME_FOUND_EVENT = 0x400c,
            GS_GAME_STARTED_WITH_PID_EVENT = 0x400d,
            GS_GAME_STOPPED_WITH_PID_EVENT = 0x400e,

            GS_GET_XML_FOLDER = 0x5000,
            GS_GET_XML_FILENAME = 0x5001,
            GS_UTIL_GETEXPANDEDPATH = 0x5002,
            GS_UTIL_GETOVERLAYSUPPORTOPTION = 0x5003,
            GS_UTIL_GETVERSION = 0x5004,
            GS_UTIL_GETSERVICEVERSION = 0x5005,
            GS_UTIL_GETXMLFILENAME = 0x5006,
            GS_UTIL_GETXMLFOLDER = 0x5007
        };

        /// <summary>
        /// GS_SUCCESS is the only zero member, so an unassigned field of this type reads as
        /// success.
        /// </summary>
        public enum GameScannerErrorCode
        {
            GS_SUCCESS = 0,
            GS_NOT_CONFIGURED = 1,
            GS_MASTER_LIST_NOT_FOUND = 2,
            GS_MASTER_LIST_EXT_NOT_FOUND = 3,
            GS_MASTER_LIST_EMPTY = 4,
            GS_MASTER_LIST_EXT_EMPTY = 5,
            GS_LOCAL_LIST_NOT_FOUND = 6,
            GS_LOCAL_LIST_EMPTY = 7,
            GS_LOCAL_LIST_ITEM_FOUND = 8,
            GS_LOCAL_LIST_ITEM_NOT_FOUND = 9,
            GS_LOCAL_LIST_ITEM_ADDED = 10,
            GS_USER_LIST_NOT_FOUND = 11,
            GS_USER_LIST_ITEM_FOUND = 12,
            GS_USER_LIST_ITEM_NOT_FOUND = 13,
            GS_FAV_LIST_ITEM_NOT_FOUND = 14,
            GS_FAV_LIST_ITEM_FOUND = 15,
            GS_SCAN_IN_PROGRESS = 16,
            GS_SCAN_IDLE = 17,
            GS_GAME_NOT_FOUND = 18,
            GS_UPDATE_ENABLED = 19,
            GS_UPDATE_DISABLED = 20,
            GS_ATT_LIST_NOT_ENOUGH_INFO = 21,
            GS_BAD_INFO = 22,
            GS_FAILED = 23,
            GS_UNKNOWN = 24,
            GSC_IPC_SERVICE_NOT_AVAILABLE = 25,
            GSC_IPC_IO_ERROR = 26
        };

        public enum GameListType
        {
            MASTER_LIST = 0,
            LOCAL_LIST = 1,
            USER_LIST = 2,
            SETTINGS_LIST = 3,
            HISTORY_LIST = 4
        };

        public enum GameAttributeOption
        {
            FALSE = 0,
            TRUE = 1,
            NOT_FOUND = 2,
            /// <summary>Set by the client when the request failed (no service, bad reply); the service never sends it.</summary>
            RzGSC_ATTRIBUTE_OPTION_ERROR = 3
        }

        public enum GameAttributeState
        {
            FALSE = 0,
            TRUE = 1,
            NOT_FOUND = 2,
            /// <summary>Set by the client when the request failed (no service, bad reply); the service never sends it.</summary>
            RzGSC_ATTRIBUTE_STATE_ERROR = 3
        }

        /// <summary>
        /// Named values run 0 through 9, with Custom at 0xFF (255). A cast from any of 10 to 254
        /// still yields a valid enum value that simply has no name.
        /// </summary>
        public enum AppName
        {
            Emily = 0,
            Heidi = 1,
            IxtelinComms = 2,
            Mel = 3,
            Kel = 4,
            RzCloudInstaller = 5,
            SBApps = 6,
            Kel2 = 7,
            GameScanner = 8,
            Rig = 9,
            Custom = 0xFF
        };

        /// <summary>
        /// Header offsets are in bytes: the type at 0 (1 byte), the command ID at 1 (2 bytes) and
        /// the length at 3 (the 4 bytes up to 7), with the payload from 7. A 100-byte serialized
        /// payload therefore makes a 107-byte packet.
        /// </summary>
        public const int PKT_TYPE_LOC = 0;
        public const int PKT_CMDID_LOC = 1;
        public const int PKT_LENGTH_LOC = 3;
        public const int PKT_DATA_LOC = 7;
        /// <summary>
        /// Defined from PKT_DATA_LOC, so moving the payload offset also changes the header length.
        /// </summary>
        public const int PKT_HEADER_LENGTH = PKT_DATA_LOC;
        #endregion

    }

    #region Ixtelin DataContract

    /// <summary>
    /// The empty Namespace means the XML carries no namespace, and a peer only has to match the
    /// DataMember names. No member sets IsRequired, so an element missing from the XML leaves that
    /// property at its type default.
    /// </summary>
    [DataContract(Name = "GameSettings", Namespace = "")]
    public class GameSettings
    {
        //get/set INFO data
        [DataMember(Name = "INFO_DisplayName")]
        public string INFO_DisplayName { get; set; }

        /// <summary>
        /// The INFO_ members repeat the four members of GameInfo under the same element names.
        /// </summary>
        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set; }

        [DataMember(Name = "INFO_GameID")]
        public string INFO_GameID { get; set; }

        [DataMember(Name = "INFO_LaunchExe")]
        public string INFO_LaunchExe { get; set; }

        //get/set ATT data
        [DataMember(Name = "ATT_DisplayAlias")]
        public string ATT_DisplayAlias { get; set; }

        [DataMember(Name = "ATT_IsFavorite")]
        public bool ATT_IsFavorite { get; set; }

        [DataMember(Name = "ATT_IsOverlayON")]
        public bool ATT_IsOverlayON { get; set; }

        [DataMember(Name = "ATT_IsHidden")]
        public bool ATT_IsHidden { get; set; }

        [DataMember(Name = "ATT_IsHWBoostON")]
        public bool ATT_IsHWBoostON { get; set; }

        [DataMember(Name = "ATT_WorkingDirectory")]
        public string ATT_WorkingDirectory { get; set; }

        [DataMember(Name = "ATT_UserTotalPlayedTime")]
        public int ATT_UserTotalPlayedTime { get; set; }

        [DataMember(Name = "ATT_UserLastInteractTime")]
        public DateTime ATT_UserLastInteractTime { get; set; }

        [DataMember(Name = "ATT_UserLaunchParams")]
        public string ATT_UserLaunchParams { get; set; }
    };

    [DataContract(Name = "GameLastPlayedInfo", Namespace = "")]
    public class GameLastPlayedInfo
    {
        /// <summary>
        /// DataContractSerializer does not run this constructor when it reads XML, so these
        /// defaults apply only to objects built in code. A deserialized instance whose XML has no
        /// GameInfo element ends up with a null GameInfo.
        /// </summary>
        public GameLastPlayedInfo()
        {
            this.GameInfo = new GameInfo();
            this.LastPlayedDateTime = new DateTime();
        }
        [DataMember(Name = "GameInfo")]
        public GameInfo GameInfo { get; set; }

        [DataMember(Name = "LastPlayedDateTime")]
        public DateTime LastPlayedDateTime { get; set; }
    }

    /// <summary>
    /// Carries the same four INFO_ element names as GameSettings, but its contract name differs, so
    /// XML written for one type cannot be read as the other.
    /// </summary>
    [DataContract(Name = "GameInfo", Namespace = "")]
    public class GameInfo
    {
        [DataMember(Name = "INFO_DisplayName")]
        public string INFO_DisplayName { get; set; }

        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set; }

        [DataMember(Name = "INFO_GameID")]
        public string INFO_GameID { get; set; }

        [DataMember(Name = "INFO_LaunchExe")]
        public string INFO_LaunchExe { get; set; }
    };
    #endregion
}
