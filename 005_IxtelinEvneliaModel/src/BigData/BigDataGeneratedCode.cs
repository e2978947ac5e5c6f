/*
 * Defines Avro record types that hold configuration and activity data about game streaming
 * settings, game distribution clients, the game list and game save syncing. Each class pairs a
 * static schema, parsed once from an inline JSON definition, with one private field and property
 * per schema field. Get and Put give the Avro specific reader and writer access to those fields by
 * position, so each position must match the field order in that class's schema. Several schemas
 * declare the same enum again, for example GameDistributionPlatforms, with identical symbols,
 * which Avro needs when one name is defined in more than one schema.
 */
namespace Ixtelin.Evnelia.Model.BigData {
	using global::System;
	using global::System.Collections.Generic;
	using Avro;
	using Avro.Specific;
	
	/// <summary>
	/// Holds two streaming flags. Both are plain Avro booleans, so neither can be null, and a new
	/// instance starts with both false.
	/// </summary>
	public class GameCasterSimbaConfig : ISpecificRecord {
		/// <summary>
		/// Parsed once when the class is first used. A malformed JSON string would surface as a
		/// TypeInitializationException on first access to the type, not at the call site. The field
		/// is public and writable, so anything that reassigns it changes the schema every instance
		/// reports.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameCasterSimbaConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""IsSendAudioToStreamOnly"",""type"":""boolean""},{""name"":""IsKeepAspectRatio"",""type"":""boolean""}]}");
		private bool _IsSendAudioToStreamOnly;
		private bool _IsKeepAspectRatio;
		/// <summary>
		/// Returns the shared static schema rather than a per-instance copy, so every instance
		/// reports the same Schema object.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return GameCasterSimbaConfig._SCHEMA;
			}
		}
		public bool IsSendAudioToStreamOnly
		{
			get
			{
				return this._IsSendAudioToStreamOnly;
			}
			set
			{
				this._IsSendAudioToStreamOnly = value;
			}
		}
		public bool IsKeepAspectRatio
		{
			get
			{
				return this._IsKeepAspectRatio;
			}
			set
			{
				this._IsKeepAspectRatio = value;
			}
		}
		/// <summary>
		/// Maps a schema field position to the boxed property value: 0 is IsSendAudioToStreamOnly
		/// and 1 is IsKeepAspectRatio. Any other index, including negative ones, throws
		/// AvroRuntimeException with the index in the message.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.IsSendAudioToStreamOnly;
			case 1: return this.IsKeepAspectRatio;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Counterpart of Get, used when decoding. The value must be a boxed bool. A null or
		/// differently typed object fails on the unboxing cast before any field is changed.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.IsSendAudioToStreamOnly = (global::System.Boolean)fieldValue; break;
			case 1: this.IsKeepAspectRatio = (global::System.Boolean)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	
	/// <summary>
	/// Ten streaming settings. The four string fields are declared as string-or-null unions, so
	/// null is a valid value for them, while the bools and ints always carry a value.
	/// </summary>
	public class GameCasterStreamConfig : ISpecificRecord {
		/// <summary>
		/// Field order here fixes the positions used by Get and Put. For example, StreamingVideoFPS
		/// is the fifth field, so it is position 4, and StreamDelaySeconds is position 7.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameCasterStreamConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""StartStopStreamingShortcutKey"",""type"":[""string"",""null""]},{""name"":""IsSaveCopyToPC"",""type"":""boolean""},{""name"":""IsAutomaticStreamSetting"",""type"":""boolean""},{""name"":""StreamingVideoResolution"",""type"":[""string"",""null""]},{""name"":""StreamingVideoFPS"",""type"":""int""},{""name"":""StreamingCodec"",""type"":[""string"",""null""]},{""name"":""IsStreamDelay"",""type"":""boolean""},{""name"":""StreamDelaySeconds"",""type"":""int""},{""name"":""ChatWindowColors"",""type"":[""string"",""null""]},{""name"":""IsRemoveWatermark"",""type"":""boolean""}]}");
		private string _StartStopStreamingShortcutKey;
		private bool _IsSaveCopyToPC;
		private bool _IsAutomaticStreamSetting;
		private string _StreamingVideoResolution;
		private int _StreamingVideoFPS;
		private string _StreamingCodec;
		private bool _IsStreamDelay;
		private int _StreamDelaySeconds;
		private string _ChatWindowColors;
		private bool _IsRemoveWatermark;
		public virtual Schema Schema
		{
			get
			{
				return GameCasterStreamConfig._SCHEMA;
			}
		}
		public string StartStopStreamingShortcutKey
		{
			get
			{
				return this._StartStopStreamingShortcutKey;
			}
			set
			{
				this._StartStopStreamingShortcutKey = value;
			}
		}
		public bool IsSaveCopyToPC
		{
			get
			{
				return this._IsSaveCopyToPC;
			}
			set
			{
				this._IsSaveCopyToPC = value;
			}
		}
		public bool IsAutomaticStreamSetting
		{
			get
			{
				return this._IsAutomaticStreamSetting;
			}
			set
			{
				this._IsAutomaticStreamSetting = value;
			}
		}
		public string StreamingVideoResolution
		{
			get
			{
				return this._StreamingVideoResolution;
			}
			set
			{
				this._StreamingVideoResolution = value;
			}
		}
		public int StreamingVideoFPS
		{
			get
			{
				return this._StreamingVideoFPS;
			}
			set
			{
				this._StreamingVideoFPS = value;
			}
		}
		public string StreamingCodec
		{
			get
			{
				return this._StreamingCodec;
			}
			set
			{
				this._StreamingCodec = value;
			}
		}
		public bool IsStreamDelay
		{
			get
			{
				return this._IsStreamDelay;
			}
			set
			{
				this._IsStreamDelay = value;
			}
		}
		public int StreamDelaySeconds
		{
			get
			{
				return this._StreamDelaySeconds;
			}
			set
			{
				this._StreamDelaySeconds = value;
			}
		}
		public string ChatWindowColors
		{
			get
			{
				return this._ChatWindowColors;
			}
			set
			{
				this._ChatWindowColors = value;
			}
		}
		public bool IsRemoveWatermark
		{
			get
			{
				return this._IsRemoveWatermark;
			}
			set
			{
				this._IsRemoveWatermark = value;
			}
		}
		/// <summary>
		/// Positions 0 to 9 follow the schema's field list in order. For example, Get(4) returns
		/// StreamingVideoFPS boxed as an int and Get(8) returns ChatWindowColors, which may be
		/// null.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.StartStopStreamingShortcutKey;
			case 1: return this.IsSaveCopyToPC;
			case 2: return this.IsAutomaticStreamSetting;
			case 3: return this.StreamingVideoResolution;
			case 4: return this.StreamingVideoFPS;
			case 5: return this.StreamingCodec;
			case 6: return this.IsStreamDelay;
			case 7: return this.StreamDelaySeconds;
			case 8: return this.ChatWindowColors;
			case 9: return this.IsRemoveWatermark;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Each case unboxes or casts to the property's exact type. Passing a boxed long for
		/// position 4 or 7 would throw InvalidCastException, because unboxing needs the exact type
		/// int.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			// A string cast accepts null, matching the string-or-null union. The bool and int
			// cases below would throw on null instead.
			case 0: this.StartStopStreamingShortcutKey = (global::System.String)fieldValue; break;
			case 1: this.IsSaveCopyToPC = (global::System.Boolean)fieldValue; break;
			case 2: this.IsAutomaticStreamSetting = (global::System.Boolean)fieldValue; break;
			case 3: this.StreamingVideoResolution = (global::System.String)fieldValue; break;
			case 4: this.StreamingVideoFPS = (global::System.Int32)fieldValue; break;
			case 5: this.StreamingCodec = (global::System.String)fieldValue; break;
			case 6: this.IsStreamDelay = (global::System.Boolean)fieldValue; break;
			case 7: this.StreamDelaySeconds = (global::System.Int32)fieldValue; break;
			case 8: this.ChatWindowColors = (global::System.String)fieldValue; break;
			case 9: this.IsRemoveWatermark = (global::System.Boolean)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	
	/// <summary>
	/// Records whether one distribution client is installed, stamped with a Timestamp string. The
	/// string is stored as given, with no parsing or format check.
	/// </summary>
	public class GameDistributionClientInstallation : ISpecificRecord {
		/// <summary>
		/// DistributionPlatform is a required Avro enum with eight symbols. Its ordinal order in
		/// the schema is what gets encoded, so the order of the symbols must not change without
		/// changing the C# enum to match.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameDistributionClientInstallation"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when got this data"",""type"":[""string"",""null""]},{""name"":""DistributionPlatform"",""doc"":""Origin means this is Origin installation state, Steam means this is Steam installation state, GameFly means this is GameFly installation state"",""type"":{""type"":""enum"",""name"":""GameDistributionPlatforms"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Direct"",""Origin"",""Steam"",""GameFly"",""Playfire"",""BattleNet"",""Uplay"",""Unkown""]}},{""name"":""IsInstalled"",""doc"":""Whether this game distribution client was installed"",""type"":""boolean""}]}");
		private string _Timestamp;
		private GameDistributionPlatforms _DistributionPlatform;
		private bool _IsInstalled;
		public virtual Schema Schema
		{
			get
			{
				return GameDistributionClientInstallation._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				this._Timestamp = value;
			}
		}
		public GameDistributionPlatforms DistributionPlatform
		{
			get
			{
				return this._DistributionPlatform;
			}
			set
			{
				this._DistributionPlatform = value;
			}
		}
		public bool IsInstalled
		{
			get
			{
				return this._IsInstalled;
			}
			set
			{
				this._IsInstalled = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			// Returns the enum value boxed as GameDistributionPlatforms, not as a string or an
			// int.
			case 1: return this.DistributionPlatform;
			case 2: return this.IsInstalled;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			// Expects a value already boxed as the C# enum. A boxed string symbol name would throw
			// InvalidCastException here.
			case 1: this.DistributionPlatform = (GameDistributionPlatforms)fieldValue; break;
			case 2: this.IsInstalled = (global::System.Boolean)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	
	/// <summary>
	/// Describes one game entry and the action that produced the record. Seven string fields are
	/// nullable, and the four enum fields, CoverType, Group, DistributionPlatform and ActionType,
	/// are required.
	/// </summary>
	public class GameInformation : ISpecificRecord {
		/// <summary>
		/// The field list gives positions 0 to 10, with Timestamp first and ActionType last. The
		/// GameDistributionPlatforms enum is declared here again with the same symbols and
		/// namespace as in GameDistributionClientInstallation, so both schemas name the same type.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameInformation"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when get this data"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""Nickname"",""doc"":""The nickname of this Game"",""type"":[""string"",""null""]},{""name"":""LaunchExePath"",""doc"":""Game launcher exe file path"",""type"":[""string"",""null""]},{""name"":""LaunchParameters"",""doc"":""Game launcher paramters"",""type"":[""string"",""null""]},{""name"":""WorkPath"",""doc"":""Game work directory path"",""type"":[""string"",""null""]},{""name"":""Description"",""doc"":""Action failed description"",""type"":[""string"",""null""]},{""name"":""CoverType"",""doc"":""Game Cover type"",""type"":{""type"":""enum"",""name"":""GameCoverTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""DefaultCover"",""CustomCover"",""Icon""]}},{""name"":""Group"",""doc"":""Normal means this game is in user game list, Favorite means this game is in user game list and marked as favorite, Deleted means user has deleted this game from game list"",""type"":{""type"":""enum"",""name"":""GameGroups"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Normal"",""Favorite"",""Deleted""]}},{""name"":""DistributionPlatform"",""doc"":""[Direct] indicates this game is direct installed by user, [Origin] indicates this game belongs to Origin, [Steam] indicates this game belongs to Steam, [GameFly] indicates this game belongs to GameFly, [Playfire] indicates this game belongs to Playfire, [BattleNet] indicates this game belongs to BattleNet, [Uplay] indicates this game belongs to Uplay,[Unkown] indicates this game distributor is unkown"",""type"":{""type"":""enum"",""name"":""GameDistributionPlatforms"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Direct"",""Origin"",""Steam"",""GameFly"",""Playfire"",""BattleNet"",""Uplay"",""Unkown""]}},{""name"":""ActionType"",""doc"":""[AddToFavorite] indicates user add this game to favorite, [RemoveFromFavorite] indicates user remove this game from favorite, [AddManually] indicates user add this game to game list manually, [Changed] use to indicate user has changed this game information, [Init] used to initialize all game information when first bigdata update or game list is refreshed"",""type"":{""type"":""enum"",""name"":""GameInformationActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""AddToFavorite"",""RemoveFromFavorite"",""AddManually"",""AddManuallyFailed"",""Delete"",""Changed"",""Init""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private string _Nickname;
		private string _LaunchExePath;
		private string _LaunchParameters;
		private string _WorkPath;
		/// <summary>
		/// Per the schema doc, this holds the description of a failed action. It is a nullable
		/// string, so it can stay null for actions that did not fail.
		/// </summary>
		private string _Description;
		private GameCoverTypes _CoverType;
		private GameGroups _Group;
		private GameDistributionPlatforms _DistributionPlatform;
		private GameInformationActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return GameInformation._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				this._Timestamp = value;
			}
		}
		public string GameName
		{
			get
			{
				return this._GameName;
			}
			set
			{
				this._GameName = value;
			}
		}
		public string Nickname
		{
			get
			{
				return this._Nickname;
			}
			set
			{
				this._Nickname = value;
			}
		}
		public string LaunchExePath
		{
			get
			{
				return this._LaunchExePath;
			}
			set
			{
				this._LaunchExePath = value;
			}
		}
		public string LaunchParameters
		{
			get
			{
				return this._LaunchParameters;
			}
			set
			{
				this._LaunchParameters = value;
			}
		}
		public string WorkPath
		{
			get
			{
				return this._WorkPath;
			}
			set
			{
				this._WorkPath = value;
			}
		}
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				this._Description = value;
			}
		}
		public GameCoverTypes CoverType
		{
			get
			{
				return this._CoverType;
			}
			set
			{
				this._CoverType = value;
			}
		}
		public GameGroups Group
		{
			get
			{
				return this._Group;
			}
			set
			{
				this._Group = value;
			}
		}
		public GameDistributionPlatforms DistributionPlatform
		{
			get
			{
				return this._DistributionPlatform;
			}
			set
			{
				this._DistributionPlatform = value;
			}
		}
		public GameInformationActionTypes ActionType
		{
			get
			{
				return this._ActionType;
			}
			set
			{
				this._ActionType = value;
			}
		}
		/// <summary>
		/// Positions 0 to 6 return the string properties and 7 to 10 return the boxed enums. For
		/// example, Get(8) returns Group and Get(10) returns ActionType.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.Nickname;
			case 3: return this.LaunchExePath;
			case 4: return this.LaunchParameters;
			case 5: return this.WorkPath;
			case 6: return this.Description;
			case 7: return this.CoverType;
			case 8: return this.Group;
			case 9: return this.DistributionPlatform;
			case 10: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Mirrors Get position by position. Each enum case needs the matching C# enum type, so a
		/// value meant for CoverType but put at position 8 would fail the GameGroups cast.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			case 2: this.Nickname = (global::System.String)fieldValue; break;
			case 3: this.LaunchExePath = (global::System.String)fieldValue; break;
			case 4: this.LaunchParameters = (global::System.String)fieldValue; break;
			case 5: this.WorkPath = (global::System.String)fieldValue; break;
			case 6: this.Description = (global::System.String)fieldValue; break;
			case 7: this.CoverType = (GameCoverTypes)fieldValue; break;
			case 8: this.Group = (GameGroups)fieldValue; break;
			case 9: this.DistributionPlatform = (GameDistributionPlatforms)fieldValue; break;
			case 10: this.ActionType = (GameInformationActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	
	/// <summary>
	/// Logs one game save action and the kind of cloud storage, kept as a nullable string.
	/// ActionType is the only required field.
	/// </summary>
	public class GameSaveSimple : ISpecificRecord {
		/// <summary>
		/// Defines the GameSaveSimpleActionTypes enum with three symbols, in the order the encoding
		/// uses: ManualSync, EnableGameSave, DisableGameSave.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameSaveSimple"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when get this data"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""ManualSync means user triggered a manual sync, EnableGameSave means user enabled this feature, DisableGameSave means user disabled this feature"",""type"":{""type"":""enum"",""name"":""GameSaveSimpleActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""ManualSync"",""EnableGameSave"",""DisableGameSave""]}},{""name"":""CloudKind"",""doc"":""type of storage cloud"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private GameSaveSimpleActionTypes _ActionType;
		private string _CloudKind;
		public virtual Schema Schema
		{
			get
			{
				return GameSaveSimple._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				this._Timestamp = value;
			}
		}
		public GameSaveSimpleActionTypes ActionType
		{
			get
			{
				return this._ActionType;
			}
			set
			{
				this._ActionType = value;
			}
		}
		public string CloudKind
		{
			get
			{
				return this._CloudKind;
			}
			set
			{
				this._CloudKind = value;
			}
		}
		/// <summary>
		/// Position 0 is Timestamp, 1 is ActionType and 2 is CloudKind. Any index from 3 upward
		/// throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.ActionType;
			case 2: return this.CloudKind;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.ActionType = (GameSaveSimpleActionTypes)fieldValue; break;
			case 2: this.CloudKind = (global::System.String)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	
	/// <summary>
	/// Describes the save sync state of one game: its size in bytes, where its saves live, whether
	/// those locations were set by hand and whether sync is on, plus the action that produced the
	/// record.
	/// </summary>
	public class GameSaveSyncInformation : ISpecificRecord {
		/// <summary>
		/// The defaults of 0, false and true for SaveSize, IsManualSaveLocations and IsSyncEnabled
		/// only apply when a reader resolves data written without those fields. They do not
		/// initialise the C# fields, so a newly constructed instance has IsSyncEnabled false.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameSaveSyncInformation"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when get this data"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""SaveSize"",""doc"":""Size of game save(byte)"",""default"":0,""type"":""long""},{""name"":""SaveLocations"",""doc"":""Locations of game save"",""type"":{""type"":""array"",""items"":[""string"",""null""]}},{""name"":""IsManualSaveLocations"",""doc"":""Whether user manually configured this game"",""default"":false,""type"":""boolean""},{""name"":""IsSyncEnabled"",""doc"":""Whether sync feature of this game was enabled"",""default"":true,""type"":""boolean""},{""name"":""ActionType"",""doc"":""ChangeIsSyncEnabled means user eanble or disable this feature, ChangeSaveLocations means user triggers a manual sync, Init use to initialize all game save syncing information when game list changed or gamesave feature is eanbled"",""type"":{""type"":""enum"",""name"":""GameSaveSyncInformationActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""ChangeIsSyncEnabled"",""ChangeSaveLocations"",""Init""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private long _SaveSize;
		/// <summary>
		/// Null until assigned. Writing a record that still has a null list would not match the
		/// schema, which declares a required array.
		/// </summary>
		private IList<string> _SaveLocations;
		private bool _IsManualSaveLocations;
		private bool _IsSyncEnabled;
		private GameSaveSyncInformationActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return GameSaveSyncInformation._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				this._Timestamp = value;
			}
		}
		public string GameName
		{
			get
			{
				return this._GameName;
			}
			set
			{
				this._GameName = value;
			}
		}
		/// <summary>
		/// Size in bytes. It is stored as a long, so it can hold values beyond the int range, for
		/// example 3,000,000,000 bytes.
		/// </summary>
		public long SaveSize
		{
			get
			{
				return this._SaveSize;
			}
			set
			{
				this._SaveSize = value;
			}
		}
		/// <summary>
		/// The setter stores the list reference it is given, so later changes to that list through
		/// the caller are seen by this record. Items may be null, because the array's item type is
		/// a string-or-null union.
		/// </summary>
		public IList<string> SaveLocations
		{
			get
			{
				return this._SaveLocations;
			}
			set
			{
				this._SaveLocations = value;
			}
		}
		public bool IsManualSaveLocations
		{
			get
			{
				return this._IsManualSaveLocations;
			}
			set
			{
				this._IsManualSaveLocations = value;
			}
		}
		public bool IsSyncEnabled
		{
			get
			{
				return this._IsSyncEnabled;
			}
			set
			{
				this._IsSyncEnabled = value;
			}
		}
		public GameSaveSyncInformationActionTypes ActionType
		{
			get
			{
				return this._ActionType;
			}
			set
			{
				this._ActionType = value;
			}
		}
		/// <summary>
		/// Seven positions follow the schema order. Get(2) returns SaveSize boxed as a long, and
		/// Get(3) returns the list itself, not a copy.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.SaveSize;
			case 3: return this.SaveLocations;
			case 4: return this.IsManualSaveLocations;
			case 5: return this.IsSyncEnabled;
			case 6: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Same position mapping as Get. SaveSize needs a boxed long, so a boxed int for position 2
		/// would throw InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			case 2: this.SaveSize = (global::System.Int64)fieldValue; break;
			// Accepts any object that implements IList<string>. A list typed with object items or
			// another element type would fail this cast even if every item is a string.
			case 3: this.SaveLocations = (IList<global::System.String>)fieldValue; break;
			case 4: this.IsManualSaveLocations = (global::System.Boolean)fieldValue; break;
			case 5: this.IsSyncEnabled = (global::System.Boolean)fieldValue; break;
			case 6: this.ActionType = (GameSaveSyncInformationActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
