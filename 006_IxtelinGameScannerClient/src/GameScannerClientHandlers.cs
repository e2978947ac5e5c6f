/*
 * The request handlers GameScannerClient builds on its pipe, one class per command. Each sends one
 * request packet laid out as Common describes (type GS_TYPE_REQUEST, command ID, data length, data)
 * and reads the service's GS_TYPE_RESPONSE packet for the same command. The response data starts
 * with the service's GameScannerErrorCode as an Int32 and carries the answer after it. Objects travel
 * as DataContract XML (Common.SerializeObject2Bytes), strings as UTF-16 like the pushed events,
 * numbers, flags and enums as Int32 and times as DateTime.ToBinary. A request that changes one setting
 * of a game sends a GameSettings whose INFO_ fields name the game and whose ATT_ field holds the new
 * value. A reply that is not the response to the request, or a getter whose request the service could
 * not carry out, throws, and the client turns that into its failure value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ixtelin.ServiceClientBase;

using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Base for every command handler. It fixes one command ID per subclass, builds the request
    /// packet, checks that the reply belongs to that command and splits off the error code.
    /// Subclasses only encode their arguments and pick Code or one of the Answer readers.
    /// </summary>
    internal abstract class RZGSC_Handler
    {
        /// <summary>
        /// Shared zero-length payload for commands that send no data; the packet then carries only
        /// the header, with a length of 0. It is never written to, so one array serves all
        /// handlers.
        /// </summary>
        protected static readonly byte[] None = new byte[0];

        /// <summary>
        /// The pipe client whose Request sends one packet and returns the reply bytes; each handler
        /// keeps the socket it was built with.
        /// </summary>
        private readonly ClientPipeSocket m_socket;
        /// <summary>
        /// Written into each request and expected back unchanged in the reply.
        /// </summary>
        private readonly RzGSPacketCmdID m_cmdID;

        /// <summary>
        /// Neither argument is checked for null, so a null socket fails only on the first Send.
        /// </summary>
        protected RZGSC_Handler(ClientPipeSocket socket, RzGSPacketCmdID cmdID)
        {
            m_socket = socket;
            m_cmdID = cmdID;
        }

        /// <summary>
        /// Sends the request and returns the answer that follows the error code in the response.
        /// </summary>
        private byte[] Send(byte[] data, out GameScannerErrorCode code)
        {
            // Request layout: a header of PKT_HEADER_LENGTH bytes followed by the data; for
            // example, a 12-byte payload gives a packet of PKT_HEADER_LENGTH + 12 bytes.
            byte[] packet = new byte[PKT_HEADER_LENGTH + data.Length];
            packet[PKT_TYPE_LOC] = (byte)RzGSPacketType.GS_TYPE_REQUEST;
            // The command ID goes in as 2 bytes and the data length as 4 bytes, both in
            // BitConverter's machine byte order, which the reply check below reads back the same
            // way.
            BitConverter.GetBytes((ushort)m_cmdID).CopyTo(packet, PKT_CMDID_LOC);
            BitConverter.GetBytes((uint)data.Length).CopyTo(packet, PKT_LENGTH_LOC);
            data.CopyTo(packet, PKT_DATA_LOC);

            // Blocks on the pipe; exceptions thrown by Request are not caught here and reach the
            // caller.
            byte[] reply = m_socket.Request(packet);
            // Rejects a reply that is missing, too short to hold the 4-byte error code, not a
            // response, for another command, or whose declared length differs from its real body;
            // for example, a 20-byte body must declare 20.
            if (reply == null || reply.Length < PKT_HEADER_LENGTH + 4
                || reply[PKT_TYPE_LOC] != (byte)RzGSPacketType.GS_TYPE_RESPONSE
                || BitConverter.ToUInt16(reply, PKT_CMDID_LOC) != (ushort)m_cmdID
                || BitConverter.ToUInt32(reply, PKT_LENGTH_LOC) != reply.Length - PKT_HEADER_LENGTH)
            {
                throw new InvalidDataException(string.Format("Bad reply to {0}", m_cmdID));
            }
            // The first 4 data bytes hold the service's error code, even when the call failed.
            code = (GameScannerErrorCode)BitConverter.ToInt32(reply, PKT_DATA_LOC);
            // The rest is the answer; it is empty when the service returned only the code.
            byte[] answer = new byte[reply.Length - PKT_HEADER_LENGTH - 4];
            Array.Copy(reply, PKT_HEADER_LENGTH + 4, answer, 0, answer.Length);
            return answer;
        }

        /// <summary>
        /// For commands that return nothing, the code is handed back as it came, so a failure code
        /// is returned, not thrown; only a malformed reply throws.
        /// </summary>
        protected GameScannerErrorCode Code(byte[] data)
        {
            GameScannerErrorCode code;
            Send(data, out code);
            return code;
        }

        /// <summary>
        /// The answer of a getter; throws when the service reports anything but GS_SUCCESS.
        /// </summary>
        private byte[] Answer(byte[] data)
        {
            GameScannerErrorCode code;
            byte[] answer = Send(data, out code);
            // Getters have no code to return, so any code other than GS_SUCCESS becomes an
            // InvalidOperationException naming the command and the code.
            if (code != GameScannerErrorCode.GS_SUCCESS)
            {
                throw new InvalidOperationException(string.Format("{0} failed: {1}", m_cmdID, code));
            }
            return answer;
        }

        /// <summary>
        /// DeserializeBytes2Object gives a plain object for XML it cannot read, so the cast throws.
        /// </summary>
        protected T AnswerXml<T>(byte[] data)
        {
            return (T)Common.DeserializeBytes2Object(typeof(T), Answer(data));
        }

        protected string AnswerText(byte[] data)
        {
            // Decodes the whole answer as UTF-16 little-endian with no terminator expected; an
            // empty answer yields an empty string.
            return Encoding.Unicode.GetString(Answer(data));
        }

        protected int AnswerInt(byte[] data)
        {
            // Reads the first 4 bytes; an answer shorter than that makes BitConverter throw
            // ArgumentException.
            return BitConverter.ToInt32(Answer(data), 0);
        }

        protected DateTime AnswerTime(byte[] data)
        {
            // Eight bytes holding DateTime.ToBinary, so the Kind (UTC, local or unspecified)
            // survives the trip.
            return DateTime.FromBinary(BitConverter.ToInt64(Answer(data), 0));
        }

        protected static byte[] Xml(object obj)
        {
            // Uses the runtime type, so the XML names the actual class of obj; a null obj throws
            // before anything is sent.
            return Common.SerializeObject2Bytes(obj.GetType(), obj);
        }

        protected static byte[] Text(string text)
        {
            // A null string is sent as zero bytes, the same as an empty one. No length or
            // terminator is added, because the packet length marks the end.
            return Encoding.Unicode.GetBytes(text ?? String.Empty);
        }

        protected static byte[] Text(int value, string text)
        {
            // Layout is a 4-byte Int32 followed by the UTF-16 text; for example, value 1 with a
            // 4-character path gives 4 + 8 = 12 bytes.
            byte[] data = new byte[4 + Encoding.Unicode.GetByteCount(text ?? String.Empty)];
            BitConverter.GetBytes(value).CopyTo(data, 0);
            Text(text).CopyTo(data, 4);
            return data;
        }

        protected static byte[] Ints(params int[] values)
        {
            // Each value takes 4 bytes in argument order, so Ints(2, 1) yields 8 bytes with 2
            // first; with no arguments the result is empty, like None.
            byte[] data = new byte[4 * values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                BitConverter.GetBytes(values[i]).CopyTo(data, 4 * i);
            }
            return data;
        }

        /// <summary>
        /// A GameSettings naming the game of gameInfo, with the new value set by change.
        /// </summary>
        protected static GameSettings Settings(GameInfo gameInfo, Action<GameSettings> change)
        {
            // A fresh object, so every ATT_ field except the one that change sets keeps its
            // default value in the XML.
            GameSettings settings = new GameSettings();
            // The four INFO_ fields are copied from gameInfo to identify the game, so gameInfo
            // must not be null.
            settings.INFO_DisplayName = gameInfo.INFO_DisplayName;
            settings.INFO_EntryGUID = gameInfo.INFO_EntryGUID;
            settings.INFO_GameID = gameInfo.INFO_GameID;
            settings.INFO_LaunchExe = gameInfo.INFO_LaunchExe;
            // Runs after the INFO_ copy; every caller in this file sets only ATT_ fields here.
            change(settings);
            return settings;
        }
    }

    internal class RZGSC_ConfigHandler : RZGSC_Handler
    {
        public RZGSC_ConfigHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_CONFIG) { }

        public GameScannerErrorCode Execute(string mglPath)
        {
            // The MGL path travels as UTF-16 text with nothing before it.
            return Code(Text(mglPath));
        }
    }

    internal class RZGSC_ConfigSetUniqueUserHandler : RZGSC_Handler
    {
        public RZGSC_ConfigSetUniqueUserHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_CONFIG_SET_USER) { }

        public GameScannerErrorCode Execute(AppName appName, string id)
        {
            // The app name goes first as an Int32 prefix, followed by the user ID text.
            return Code(Text((int)appName, id));
        }
    }

    internal class RZGSC_StartScanHandler : RZGSC_Handler
    {
        public RZGSC_StartScanHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_START_SCAN) { }

        public GameScannerErrorCode Execute()
        {
            // Starting a scan sends no data; the service's code is the whole result.
            return Code(None);
        }
    }

    internal class RZGSC_StartExtScanHandler : RZGSC_Handler
    {
        public RZGSC_StartExtScanHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_START_EXT_SCAN) { }

        public GameScannerErrorCode Execute()
        {
            return Code(None);
        }
    }

    internal class RZGSC_StopScanHandler : RZGSC_Handler
    {
        public RZGSC_StopScanHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_STOP_SCAN) { }

        public GameScannerErrorCode Execute()
        {
            return Code(None);
        }
    }

    internal class RZGSC_GetMasterGameListExtVersionHandler : RZGSC_Handler
    {
        public RZGSC_GetMasterGameListExtVersionHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GETMASTERGAMELISTEXTVERSION) { }

        public string Execute()
        {
            // The version arrives as UTF-16 text after the error code; a failure code throws
            // instead of returning text.
            return AnswerText(None);
        }
    }

    internal class RZGSC_GetMasterGameListVersionHandler : RZGSC_Handler
    {
        public RZGSC_GetMasterGameListVersionHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GETMASTERGAMELISTVERSION) { }

        public string Execute()
        {
            return AnswerText(None);
        }
    }

    internal class RZGSC_GetLocalGameListHandler : RZGSC_Handler
    {
        public RZGSC_GetLocalGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_LGL) { }

        public List<GameSignature> Execute()
        {
            // The local list comes back as a DataContract-serialized List<GameSignature>.
            return AnswerXml<List<GameSignature>>(None);
        }
    }

    internal class RZGSC_UtilMergeUGLHandler : RZGSC_Handler
    {
        public RZGSC_UtilMergeUGLHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_MERGE_UGL) { }

        public GameScannerErrorCode Execute(string oldPath, bool deleteAfterMerge)
        {
            // deleteAfterMerge is sent as Int32 1 or 0 ahead of the old path.
            return Code(Text(deleteAfterMerge ? 1 : 0, oldPath));
        }
    }

    internal class RZGSC_UtilMergeGSLHandler : RZGSC_Handler
    {
        public RZGSC_UtilMergeGSLHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_MERGE_GSL) { }

        public GameScannerErrorCode Execute(string oldPath, bool deleteAfterMerge)
        {
            // Same payload as the UGL merge; only the command ID tells them apart.
            return Code(Text(deleteAfterMerge ? 1 : 0, oldPath));
        }
    }

    internal class RZGSC_GetUserGameListHandler : RZGSC_Handler
    {
        public RZGSC_GetUserGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_UGL) { }

        public List<GameSignature> Execute()
        {
            return AnswerXml<List<GameSignature>>(None);
        }
    }

    internal class RZGSC_AddGame2UserGameListHandler : RZGSC_Handler
    {
        public RZGSC_AddGame2UserGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_ADD_GAME_TO_UGL) { }

        public GameScannerErrorCode Execute(GameSignature signature)
        {
            // The whole signature is serialized to XML as the request data.
            return Code(Xml(signature));
        }
    }

    internal class RZGSC_AddDetectedGameHandler : RZGSC_Handler
    {
        public RZGSC_AddDetectedGameHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_ADD_DETECTED_GAME) { }

        public GameScannerErrorCode Execute(string exePath)
        {
            return Code(Text(exePath));
        }
    }

    internal class RZGSC_RemoveGameInLocalGameListHandler : RZGSC_Handler
    {
        public RZGSC_RemoveGameInLocalGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_REMOVE_GAME_IN_LGL) { }

        public GameScannerErrorCode Execute(GameSignature signature)
        {
            return Code(Xml(signature));
        }
    }

    internal class RZGSC_RemoveGameInUserGameListHandler : RZGSC_Handler
    {
        public RZGSC_RemoveGameInUserGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_REMOVE_GAME_IN_UGL) { }

        public GameScannerErrorCode Execute(GameSignature signature)
        {
            // Same payload as the LGL removal; only the command ID picks which list is changed.
            return Code(Xml(signature));
        }
    }

    internal class RZGSC_ClearUserGameListHandler : RZGSC_Handler
    {
        public RZGSC_ClearUserGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_CLEAR_UGL) { }

        public GameScannerErrorCode Execute()
        {
            return Code(None);
        }
    }

    internal class RZGSC_GetXmlFilenameHandler : RZGSC_Handler
    {
        public RZGSC_GetXmlFilenameHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_XML_FILENAME) { }

        public string Execute(GameListType type, bool fullPath)
        {
            // Two Int32s: the list type, then 1 for a full path or 0 for a bare name.
            return AnswerText(Ints((int)type, fullPath ? 1 : 0));
        }
    }

    internal class RZGSC_ClearLocalGameListHandler : RZGSC_Handler
    {
        public RZGSC_ClearLocalGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_CLEAR_LGL) { }

        public GameScannerErrorCode Execute()
        {
            return Code(None);
        }
    }

    internal class RZGSC_DisableUpdateHandler : RZGSC_Handler
    {
        public RZGSC_DisableUpdateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_DISABLE_UPDATE) { }

        public GameScannerErrorCode Execute()
        {
            return Code(None);
        }
    }

    internal class RZGSC_EnableUpdateHandler : RZGSC_Handler
    {
        public RZGSC_EnableUpdateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_ENABLE_UPDATE) { }

        public GameScannerErrorCode Execute(int updateFrequency)
        {
            // The frequency is sent as a single Int32, with no range check on this side.
            return Code(Ints(updateFrequency));
        }
    }

    internal class RZGSC_GET_AliasHandler : RZGSC_Handler
    {
        public RZGSC_GET_AliasHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_ALIAS) { }

        public string Execute(GameInfo gameInfo)
        {
            // The game is identified by the whole GameInfo sent as XML, and the alias comes back
            // as text.
            return AnswerText(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_FavoriteStateHandler : RZGSC_Handler
    {
        public RZGSC_GET_FavoriteStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_FAVORITE_STATE) { }

        public GameAttributeState Execute(GameInfo gameInfo)
        {
            // The Int32 is cast straight to the enum without checking that it names a defined
            // member.
            return (GameAttributeState)AnswerInt(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_GetGameExtInfoHandler : RZGSC_Handler
    {
        public RZGSC_GET_GetGameExtInfoHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_GETGAMEEXTINFO) { }

        public GameExtendedInfo Execute(Guid guid, string gameID)
        {
            // Only the GUID and the game ID are set; the other GameInfo fields travel at their
            // defaults.
            return AnswerXml<GameExtendedInfo>(Xml(new GameInfo { INFO_EntryGUID = guid, INFO_GameID = gameID }));
        }
    }

    internal class RZGSC_GET_HiddenStateHandler : RZGSC_Handler
    {
        public RZGSC_GET_HiddenStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_HIDDEN_STATE) { }

        public GameAttributeState Execute(GameInfo gameInfo)
        {
            return (GameAttributeState)AnswerInt(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_HWBoostStateHandler : RZGSC_Handler
    {
        public RZGSC_GET_HWBoostStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_HWBOOST_STATE) { }

        public GameAttributeState Execute(GameInfo gameInfo)
        {
            return (GameAttributeState)AnswerInt(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_InteractTimeHandler : RZGSC_Handler
    {
        public RZGSC_GET_InteractTimeHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_INTERACT_TIME) { }

        public DateTime Execute(GameInfo gameInfo)
        {
            return AnswerTime(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_LastPlayedGameHandler : RZGSC_Handler
    {
        public RZGSC_GET_LastPlayedGameHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_LASTPLAYEDGAME) { }

        public GameLastPlayedInfo Execute()
        {
            // Sends no data; the reply XML holds the game together with its last-played time.
            return AnswerXml<GameLastPlayedInfo>(None);
        }
    }

    internal class RZGSC_GET_OverlayStateHandler : RZGSC_Handler
    {
        public RZGSC_GET_OverlayStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_OVERLAY_STATE) { }

        public GameAttributeState Execute(GameInfo gameInfo)
        {
            // Same request and decoding as the hidden and HW boost state getters.
            return (GameAttributeState)AnswerInt(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_UserTotalPlayedTimeHandler : RZGSC_Handler
    {
        public RZGSC_GET_UserTotalPlayedTimeHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_USERTOTALPLAYEDTIME) { }

        public int Execute(GameInfo gameInfo)
        {
            // The total played time comes back as a raw Int32; the matching setter below names it
            // in minutes.
            return AnswerInt(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_UserLastInteractTimeHandler : RZGSC_Handler
    {
        public RZGSC_GET_UserLastInteractTimeHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_USERLASTINTERACT_TIME) { }

        public DateTime Execute(GameInfo gameInfo)
        {
            return AnswerTime(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_UserLaunchParametersHandler : RZGSC_Handler
    {
        public RZGSC_GET_UserLaunchParametersHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_USERLAUNCHPARAMETERS) { }

        public string Execute(GameInfo gameInfo)
        {
            return AnswerText(Xml(gameInfo));
        }
    }

    internal class RZGSC_GET_WorkingDirectoryHandler : RZGSC_Handler
    {
        public RZGSC_GET_WorkingDirectoryHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GET_WORKINGDIRECTORY) { }

        public string Execute(GameInfo gameInfo)
        {
            return AnswerText(Xml(gameInfo));
        }
    }

    internal class RZGSC_GetGameSignatureHandler : RZGSC_Handler
    {
        public RZGSC_GetGameSignatureHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_GETGAMESIGNATURE) { }

        public GameSignature Execute(Guid entryGuid)
        {
            // Both overloads share GS_GETGAMESIGNATURE and differ in which key they fill: here the
            // game ID stays null.
            return AnswerXml<GameSignature>(Xml(new GameInfo { INFO_EntryGUID = entryGuid }));
        }

        public GameSignature Execute(string gameID)
        {
            // Here INFO_EntryGUID stays Guid.Empty.
            return AnswerXml<GameSignature>(Xml(new GameInfo { INFO_GameID = gameID }));
        }
    }

    internal class RZGSC_LoadLocalGameListHandler : RZGSC_Handler
    {
        public RZGSC_LoadLocalGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_LOAD_LGL) { }

        public List<GameSignature> Execute(string fileName)
        {
            // Sends the file name and gets back the list read from it; a failure code throws
            // rather than returning an empty list.
            return AnswerXml<List<GameSignature>>(Text(fileName));
        }
    }

    internal class RZGSC_SaveLocalGameListHandler : RZGSC_Handler
    {
        public RZGSC_SaveLocalGameListHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SAVE_LGL) { }

        public GameScannerErrorCode Execute(string fileName)
        {
            return Code(Text(fileName));
        }
    }

    internal class RZGSC_SET_AliasHandler : RZGSC_Handler
    {
        public RZGSC_SET_AliasHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_ALIAS) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, string alias)
        {
            // Only ATT_DisplayAlias carries a new value; Settings supplies the identifying INFO_
            // fields.
            return Code(Xml(Settings(gameInfo, s => s.ATT_DisplayAlias = alias)));
        }
    }

    internal class RZGSC_SET_FavoriteStateHandler : RZGSC_Handler
    {
        public RZGSC_SET_FavoriteStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_FAVORITE_STATE) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, bool newState)
        {
            return Code(Xml(Settings(gameInfo, s => s.ATT_IsFavorite = newState)));
        }
    }

    internal class RZGSC_SET_HiddenStateHandler : RZGSC_Handler
    {
        public RZGSC_SET_HiddenStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_HIDDEN_STATE) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, bool newState)
        {
            return Code(Xml(Settings(gameInfo, s => s.ATT_IsHidden = newState)));
        }
    }

    internal class RZGSC_SET_HWBoostStateHandler : RZGSC_Handler
    {
        public RZGSC_SET_HWBoostStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_HWBOOST_STATE) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, bool newState)
        {
            return Code(Xml(Settings(gameInfo, s => s.ATT_IsHWBoostON = newState)));
        }
    }

    internal class RZGSC_SET_InteractTimeHandler : RZGSC_Handler
    {
        public RZGSC_SET_InteractTimeHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_INTERACT_TIME) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, DateTime dateTime)
        {
            // Sends a GameLastPlayedInfo rather than a GameSettings; SET_LastPlayedGame sends the
            // same shape under its own command ID.
            return Code(Xml(new GameLastPlayedInfo { GameInfo = gameInfo, LastPlayedDateTime = dateTime }));
        }
    }

    internal class RZGSC_SET_LastPlayedGameHandler : RZGSC_Handler
    {
        public RZGSC_SET_LastPlayedGameHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_LASTPLAYEDGAME) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, DateTime dateTime)
        {
            return Code(Xml(new GameLastPlayedInfo { GameInfo = gameInfo, LastPlayedDateTime = dateTime }));
        }
    }

    internal class RZGSC_SET_OverlayStateHandler : RZGSC_Handler
    {
        public RZGSC_SET_OverlayStateHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_OVERLAY_STATE) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, bool newState)
        {
            return Code(Xml(Settings(gameInfo, s => s.ATT_IsOverlayON = newState)));
        }
    }

    internal class RZGSC_SET_UserLastInteractTimeHandler : RZGSC_Handler
    {
        public RZGSC_SET_UserLastInteractTimeHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_USERLASTINTERACT_TIME) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, DateTime dateTime)
        {
            // Unlike SET_InteractTime, this goes through Settings and puts the time in
            // ATT_UserLastInteractTime.
            return Code(Xml(Settings(gameInfo, s => s.ATT_UserLastInteractTime = dateTime)));
        }
    }

    internal class RZGSC_SET_UserLaunchParametersHandler : RZGSC_Handler
    {
        public RZGSC_SET_UserLaunchParametersHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_USERLAUNCHPARAMETERS) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, string newLaunchParams)
        {
            return Code(Xml(Settings(gameInfo, s => s.ATT_UserLaunchParams = newLaunchParams)));
        }
    }

    internal class RZGSC_SET_UserTotalPlayedTimeHandler : RZGSC_Handler
    {
        public RZGSC_SET_UserTotalPlayedTimeHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_USERTOTALPLAYEDTIME) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, int minutes)
        {
            // The total is passed in minutes and stored in ATT_UserTotalPlayedTime.
            return Code(Xml(Settings(gameInfo, s => s.ATT_UserTotalPlayedTime = minutes)));
        }
    }

    internal class RZGSC_SET_WorkingDirectoryHandler : RZGSC_Handler
    {
        public RZGSC_SET_WorkingDirectoryHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SET_WORKINGDIRECTORY) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, string workingDirectory)
        {
            return Code(Xml(Settings(gameInfo, s => s.ATT_WorkingDirectory = workingDirectory)));
        }
    }

    internal class RZGSC_SETTINGS_ClearGameSettingsHandler : RZGSC_Handler
    {
        public RZGSC_SETTINGS_ClearGameSettingsHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SETTINGS_CLEARGAMESETTINGS) { }

        public GameScannerErrorCode Execute()
        {
            return Code(None);
        }
    }

    internal class RZGSC_SETTINGS_GetGameSettingsHandler : RZGSC_Handler
    {
        public RZGSC_SETTINGS_GetGameSettingsHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SETTINGS_GETGAMESETTINGS) { }

        public GameSettings Execute(GameInfo gameInfo)
        {
            // The request XML is a GameInfo and the reply XML is a GameSettings, so the sent and
            // received types differ.
            return AnswerXml<GameSettings>(Xml(gameInfo));
        }
    }

    internal class RZGSC_SETTINGS_RemoveGameSettingsHandler : RZGSC_Handler
    {
        public RZGSC_SETTINGS_RemoveGameSettingsHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_SETTINGS_REMOVEGAMESETTINGS) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo)
        {
            return Code(Xml(gameInfo));
        }
    }

    internal class RZGSC_UPDATE_GameParametersHandler : RZGSC_Handler
    {
        public RZGSC_UPDATE_GameParametersHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_UPDATE_GAMEPARAMETERS) { }

        public GameScannerErrorCode Execute(GameInfo gameInfo, string newAlias, string newLaunchParams, bool newOverlayState)
        {
            // Sets three ATT_ fields in one request, so alias, launch parameters and overlay state
            // change together in a single round trip.
            return Code(Xml(Settings(gameInfo, s => { s.ATT_DisplayAlias = newAlias; s.ATT_UserLaunchParams = newLaunchParams; s.ATT_IsOverlayON = newOverlayState; })));
        }
    }

    internal class RZGSC_UtilGetExpandedPathHandler : RZGSC_Handler
    {
        public RZGSC_UtilGetExpandedPathHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_UTIL_GETEXPANDEDPATH) { }

        public string Execute(string originalPath)
        {
            // The path goes in and the expanded path comes back, both as UTF-16 text.
            return AnswerText(Text(originalPath));
        }
    }

    internal class RZGSC_UtilGetOverlaySupportOptionHandler : RZGSC_Handler
    {
        public RZGSC_UtilGetOverlaySupportOptionHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_UTIL_GETOVERLAYSUPPORTOPTION) { }

        public GameAttributeOption Execute(Guid entryGuid, string gameID)
        {
            // Sends the same GUID-and-ID GameInfo as the extended info request; the returned Int32
            // is cast to GameAttributeOption without a check.
            return (GameAttributeOption)AnswerInt(Xml(new GameInfo { INFO_EntryGUID = entryGuid, INFO_GameID = gameID }));
        }
    }

    internal class RZGSC_UtilGetVersionHandler : RZGSC_Handler
    {
        public RZGSC_UtilGetVersionHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_UTIL_GETVERSION) { }

        public string Execute()
        {
            return AnswerText(None);
        }
    }

    internal class RZGSC_UtilGetServiceVersionHandler : RZGSC_Handler
    {
        public RZGSC_UtilGetServiceVersionHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_UTIL_GETSERVICEVERSION) { }

        public string Execute()
        {
            // Identical to the version getter above except for the command ID.
            return AnswerText(None);
        }
    }

    internal class RZGSC_UtilGetXMLFilenameHandler : RZGSC_Handler
    {
        public RZGSC_UtilGetXMLFilenameHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_UTIL_GETXMLFILENAME) { }

        public string Execute(GameListType glType, bool fullPath)
        {
            // Same two-Int32 payload as GetXmlFilename, but sent under GS_UTIL_GETXMLFILENAME.
            return AnswerText(Ints((int)glType, fullPath ? 1 : 0));
        }
    }

    internal class RZGSC_UtilGetXMLFolderHandler : RZGSC_Handler
    {
        public RZGSC_UtilGetXMLFolderHandler(ClientPipeSocket socket) : base(socket, RzGSPacketCmdID.GS_UTIL_GETXMLFOLDER) { }

        public string Execute(GameListType glType)
        {
            // Sends only the list type, as one Int32; there is no fullPath flag here.
            return AnswerText(Ints((int)glType));
        }
    }
}
