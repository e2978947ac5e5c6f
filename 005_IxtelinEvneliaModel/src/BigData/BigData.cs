/*
 * Defines Avro record types for usage events and one hardware snapshot, plus an empty abstract
 * protocol subclass. Each record class pairs a schema, parsed from an embedded JSON string when
 * the class is first used, with typed properties and the positional Get and Put of
 * ISpecificRecord. Avro writers read a record through Schema and Get, and readers fill one through
 * Put, always by the zero-based index a field holds in the schema's fields array. The schema JSON,
 * the Get switch and the Put switch must therefore list fields in the same order. Instances share
 * nothing but their class's static schema object.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	/// <summary>
	/// Abstract layer over DCSProtocol that adds no members of its own; concrete callback types
	/// must derive from it, since it cannot be instantiated directly.
	/// </summary>
	public abstract class DCSProtocolCallback : global::Ixtelin.Evnelia.Model.BigData.DCSProtocol
	{
		/// <summary>
		/// Protected, so only subclasses can call it; it only forwards to the parameterless base
		/// constructor.
		/// </summary>
		protected DCSProtocolCallback() : base()
		{
		}
	}


	/// <summary>
	/// Record for one comment-and-grade event; three fields at positions 0 to 2, in schema order
	/// Timestamp, GameName, Grade.
	/// </summary>
	public class DealsAddComment : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// Parsed once per type, on first access to the class; a malformed JSON literal here would
		/// fail that first access for every instance. Timestamp and GameName are ["string","null"]
		/// unions, so both may be null, while Grade is a plain double and always has a value (0.0
		/// by default). Schema reads this field on each call, so whatever object it holds is what
		/// readers and writers see.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsAddComment"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user add a comment to a game"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""Grade"",""doc"":""Game grade, 0 to 5"",""type"":""double""}]}");
		private string _Timestamp;
		private string _GameName;
		private double _Grade;
		/// <summary>
		/// Virtual so a subclass can supply a different schema; Get and Put positions would then
		/// have to match that schema's field order.
		/// </summary>
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsAddComment._SCHEMA;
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
		public double Grade
		{
			get
			{
				return this._Grade;
			}
			set
			{
				this._Grade = value;
			}
		}
		/// <summary>
		/// Maps a schema field position to its current value; value-type fields come back boxed, so
		/// position 2 yields a boxed double. Position 3 or -1 reaches the default branch and throws
		/// with the text "Bad index 3 in Get()".
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.Grade;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Stores a value by schema field position; the explicit casts unbox or convert, so the
		/// object must already hold the exact type the field expects.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			// A null value is accepted here because string is a reference type, matching the
			// nullable union in the schema.
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			// Unboxing needs an exact double: a boxed int such as 4 throws InvalidCastException
			// rather than becoming 4.0, and null throws NullReferenceException because double
			// cannot hold null.
			case 2: this.Grade = (global::System.Double)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Two-field record, Timestamp at 0 and GameName at 1, both nullable strings; any index other
	/// than 0 or 1 makes Get or Put throw AvroRuntimeException.
	/// </summary>
	public class DealsComparePrice : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// Each record type keeps its own parsed schema; editing a field here without the matching
		/// switch cases shifts every later position.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsComparePrice"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user click the game to switch to compare price page"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _GameName;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsComparePrice._SCHEMA;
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
		/// Both fields are strings, so Get returns them without boxing and may return null.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Only string or null values pass these casts; any other object type throws
		/// InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Feedback record with an enum third field; its enum is declared inline in the schema with
	/// symbols Cover and Price in that order.
	/// </summary>
	public class DealsFeedback : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// Avro writes an enum as the index of its symbol in this symbols list, so reordering the
		/// symbols changes how existing data is read even if the C# enum is left alone.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsFeedback"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user submit a feedback for game"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""DealsFeedbackType"",""type"":{""type"":""enum"",""name"":""DealsFeedbackTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Cover"",""Price""]}}]}");
		private string _Timestamp;
		private string _GameName;
		/// <summary>
		/// Value-type field: a new record starts with the enum's default value, which is whatever
		/// member has the numeric value zero.
		/// </summary>
		private global::Ixtelin.Evnelia.Model.BigData.DealsFeedbackTypes _DealsFeedbackType;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsFeedback._SCHEMA;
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
		public global::Ixtelin.Evnelia.Model.BigData.DealsFeedbackTypes DealsFeedbackType
		{
			get
			{
				return this._DealsFeedbackType;
			}
			set
			{
				this._DealsFeedbackType = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			// Returns the enum boxed as its own enum type, not as an integer or symbol string.
			case 2: return this.DealsFeedbackType;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			// The object must be a boxed DealsFeedbackTypes (or its underlying integer type); a
			// symbol string such as "Price" throws InvalidCastException.
			case 2: this.DealsFeedbackType = (global::Ixtelin.Evnelia.Model.BigData.DealsFeedbackTypes)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Four-field record, positions 0 to 3 in order Timestamp, GameName, Distributor, Url, all
	/// nullable strings.
	/// </summary>
	public class DealsNavigateToBuyPage : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// Every field is a ["string","null"] union, so any of them may be null when written or
		/// read.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsNavigateToBuyPage"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when open up the store page"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""Distributor"",""doc"":""The distributor of this game"",""type"":[""string"",""null""]},{""name"":""Url"",""doc"":""store url"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _GameName;
		private string _Distributor;
		private string _Url;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsNavigateToBuyPage._SCHEMA;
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
		public string Distributor
		{
			get
			{
				return this._Distributor;
			}
			set
			{
				this._Distributor = value;
			}
		}
		public string Url
		{
			get
			{
				return this._Url;
			}
			set
			{
				this._Url = value;
			}
		}
		/// <summary>
		/// The index order Timestamp, GameName, Distributor, Url mirrors the schema; index 4 or
		/// higher throws.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.Distributor;
			case 3: return this.Url;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Each case accepts a string or null; moving a case without changing the schema would put
		/// values in the wrong property.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			case 2: this.Distributor = (global::System.String)fieldValue; break;
			case 3: this.Url = (global::System.String)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Click record with a non-null int GameId at position 2 and an enum ActionType at position 3.
	/// </summary>
	public class DealsRecommended : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// The schema declares the DealsGameClickTypes enum inline with three symbols;
		/// DealsRelatedGames declares the same enum with the same symbols, so a change to one list
		/// has to be repeated in the other to keep both mapping to the same C# type.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsRecommended"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user click a game"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""GameId"",""type"":""int""},{""name"":""ActionType"",""doc"":""[DetailClicked] the games which user clicks on,[ImageOrVideoClicked] the images/videos which user clicks on,[ComparePriceClicked] the games which user views the price comparison"",""type"":{""type"":""enum"",""name"":""DealsGameClickTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""DetailClicked"",""ImageOrVideoClicked"",""ComparePriceClicked""]}}]}");
		private string _Timestamp;
		private string _GameName;
		/// <summary>
		/// GameId is a plain Avro int, so it is always written; an unset id goes out as 0.
		/// </summary>
		private int _GameId;
		private global::Ixtelin.Evnelia.Model.BigData.DealsGameClickTypes _ActionType;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsRecommended._SCHEMA;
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
		public int GameId
		{
			get
			{
				return this._GameId;
			}
			set
			{
				this._GameId = value;
			}
		}
		public global::Ixtelin.Evnelia.Model.BigData.DealsGameClickTypes ActionType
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
		/// Positions 2 and 3 return boxed values, a boxed int and a boxed DealsGameClickTypes.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			// Boxing copies the current id, so changing GameId afterwards does not alter the
			// object already returned.
			case 2: return this.GameId;
			case 3: return this.ActionType;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Position 2 requires a boxed Int32; a boxed long such as 5L throws InvalidCastException
		/// even though the value fits.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			// Unboxing null here throws NullReferenceException, since int has no null value.
			case 2: this.GameId = (global::System.Int32)fieldValue; break;
			// Expects a boxed DealsGameClickTypes or its underlying integer type; any other type
			// throws InvalidCastException.
			case 3: this.ActionType = (global::Ixtelin.Evnelia.Model.BigData.DealsGameClickTypes)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Field-for-field the same layout as DealsRecommended, but under its own record name, so the
	/// two are distinct Avro types.
	/// </summary>
	public class DealsRelatedGames : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// Same field list, docs and inline enum as the DealsRecommended schema; only the record
		/// name differs.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsRelatedGames"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user click a game"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""GameId"",""type"":""int""},{""name"":""ActionType"",""doc"":""[DetailClicked] the games which user clicks on,[ImageOrVideoClicked] the images/videos which user clicks on,[ComparePriceClicked] the games which user views the price comparison"",""type"":{""type"":""enum"",""name"":""DealsGameClickTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""DetailClicked"",""ImageOrVideoClicked"",""ComparePriceClicked""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private int _GameId;
		private global::Ixtelin.Evnelia.Model.BigData.DealsGameClickTypes _ActionType;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsRelatedGames._SCHEMA;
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
		public int GameId
		{
			get
			{
				return this._GameId;
			}
			set
			{
				this._GameId = value;
			}
		}
		public global::Ixtelin.Evnelia.Model.BigData.DealsGameClickTypes ActionType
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
		/// Positions 0 to 3 match the schema order; index 4 throws with the text "Bad index 4 in
		/// Get()".
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.GameId;
			case 3: return this.ActionType;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Same casting rules as DealsRecommended: GameId needs a boxed Int32 and ActionType a
		/// boxed DealsGameClickTypes.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			case 2: this.GameId = (global::System.Int32)fieldValue; break;
			case 3: this.ActionType = (global::Ixtelin.Evnelia.Model.BigData.DealsGameClickTypes)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Search record holding only a timestamp and the search text, both nullable strings.
	/// </summary>
	public class DealsSearch : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// The second field is named Key here rather than GameName, so position 1 carries the
		/// search text.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsSearch"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user search game"",""type"":[""string"",""null""]},{""name"":""Key"",""doc"":""The user search key"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _Key;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsSearch._SCHEMA;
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
		/// <summary>
		/// May be null, matching the ["string","null"] union in the schema.
		/// </summary>
		public string Key
		{
			get
			{
				return this._Key;
			}
			set
			{
				this._Key = value;
			}
		}
		/// <summary>
		/// Position 1 returns the search text; any index outside 0 and 1 throws.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.Key;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Accepts string or null for both positions; other object types throw
		/// InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.Key = (global::System.String)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Settings record: nullable Timestamp, a non-null boolean flag and an enum naming the kind of
	/// action.
	/// </summary>
	public class DealsSetting : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// The ActionType enum is declared inline with symbols Changed and Init; the boolean field
		/// has no null branch, so it is always written.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsSetting"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when get this data"",""type"":[""string"",""null""]},{""name"":""IsEnableWishlistNotification"",""doc"":""Is notify user when games from my wishlist are on sale"",""type"":""boolean""},{""name"":""ActionType"",""doc"":""Changed indicate user has changed deals setting, Init indicate this is the first time get this data"",""type"":{""type"":""enum"",""name"":""DealsSettingActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Changed"",""Init""]}}]}");
		private string _Timestamp;
		/// <summary>
		/// Defaults to false until set, and that false is written if no one assigns it.
		/// </summary>
		private bool _IsEnableWishlistNotification;
		private global::Ixtelin.Evnelia.Model.BigData.DealsSettingActionTypes _ActionType;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsSetting._SCHEMA;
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
		public bool IsEnableWishlistNotification
		{
			get
			{
				return this._IsEnableWishlistNotification;
			}
			set
			{
				this._IsEnableWishlistNotification = value;
			}
		}
		public global::Ixtelin.Evnelia.Model.BigData.DealsSettingActionTypes ActionType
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
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			// Returns the flag boxed as a bool.
			case 1: return this.IsEnableWishlistNotification;
			case 2: return this.ActionType;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			// Needs a boxed bool; null throws NullReferenceException and a boxed integer such as 1
			// throws InvalidCastException.
			case 1: this.IsEnableWishlistNotification = (global::System.Boolean)fieldValue; break;
			// Expects a boxed DealsSettingActionTypes or its underlying integer type.
			case 2: this.ActionType = (global::Ixtelin.Evnelia.Model.BigData.DealsSettingActionTypes)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Share record whose third field is an enum naming the social network.
	/// </summary>
	public class DealsShare : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// The SharingSocialNetworks enum is declared inline with three symbols; Avro encodes the
		/// chosen one by its index in that list, 0 for the first.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsShare"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user share a game"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""SocialNetwork"",""type"":{""type"":""enum"",""name"":""SharingSocialNetworks"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Facebook"",""YouTube"",""Twitter""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private global::Ixtelin.Evnelia.Model.BigData.SharingSocialNetworks _SocialNetwork;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsShare._SCHEMA;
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
		public global::Ixtelin.Evnelia.Model.BigData.SharingSocialNetworks SocialNetwork
		{
			get
			{
				return this._SocialNetwork;
			}
			set
			{
				this._SocialNetwork = value;
			}
		}
		/// <summary>
		/// Position 2 returns the enum boxed as SharingSocialNetworks.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.SocialNetwork;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// The cast at position 2 fails with InvalidCastException for a symbol string or any type
		/// other than the enum or its underlying integer type.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			// Unboxing null at this position throws NullReferenceException, because the enum is a
			// value type.
			case 2: this.SocialNetwork = (global::Ixtelin.Evnelia.Model.BigData.SharingSocialNetworks)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Wishlist record whose ActionType records whether a game was added or removed.
	/// </summary>
	public class DealsWishlist : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// Inline enum DealsWishlistActionTypes with symbols Add and Remove in that order;
		/// reordering them changes how stored indices are read.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsWishlist"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user add game to wishlist or remove game from list"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""[Add] user add game to wishlist, [Remove] user remove game from wishlist"",""type"":{""type"":""enum"",""name"":""DealsWishlistActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Add"",""Remove""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private global::Ixtelin.Evnelia.Model.BigData.DealsWishlistActionTypes _ActionType;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return DealsWishlist._SCHEMA;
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
		public global::Ixtelin.Evnelia.Model.BigData.DealsWishlistActionTypes ActionType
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
		/// Positions 0 to 2 follow schema order; the enum is returned boxed.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.ActionType;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Strings accept null; the enum field needs a boxed DealsWishlistActionTypes or its
		/// underlying integer type.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.GameName = (global::System.String)fieldValue; break;
			// Same unboxing rule as the other enum fields: null throws NullReferenceException and
			// other types throw InvalidCastException.
			case 2: this.ActionType = (global::Ixtelin.Evnelia.Model.BigData.DealsWishlistActionTypes)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Two-field record: a nullable timestamp at 0 and a non-null enum at 1, with no game name.
	/// </summary>
	public class Defrag : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// The inline DefragActionTypes enum has two symbols, PerformDefrag and AddedCustomFolder,
		/// encoded as indices 0 and 1.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""Defrag"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""DefragType"",""type"":{""type"":""enum"",""name"":""DefragActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""PerformDefrag"",""AddedCustomFolder""]}}]}");
		private string _Timestamp;
		private global::Ixtelin.Evnelia.Model.BigData.DefragActionTypes _DefragType;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return Defrag._SCHEMA;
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
		public global::Ixtelin.Evnelia.Model.BigData.DefragActionTypes DefragType
		{
			get
			{
				return this._DefragType;
			}
			set
			{
				this._DefragType = value;
			}
		}
		/// <summary>
		/// Only positions 0 and 1 exist; index 2 throws with the text "Bad index 2 in Get()".
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.DefragType;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Position 1 unboxes to DefragActionTypes, so a null or mistyped object throws rather than
		/// leaving the old value.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (global::System.String)fieldValue; break;
			case 1: this.DefragType = (global::Ixtelin.Evnelia.Model.BigData.DefragActionTypes)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}

	/// <summary>
	/// Largest record, a fourteen-field system snapshot at positions 0 to 13 mixing nullable
	/// strings with int, long and double values.
	/// </summary>
	public class Diagnose : global::Avro.Specific.ISpecificRecord
	{
		/// <summary>
		/// Field order here fixes every index in Get and Put, from DiagnoseTimestamp at 0 to
		/// TotalHardDriveSpace at 13; the doc texts give the units, megabytes for RAM, pixels for
		/// resolutions and gigabytes for disk space.
		/// </summary>
		public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse(@"{""type"":""record"",""name"":""Diagnose"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""DiagnoseTimestamp"",""doc"":""The time when get this data"",""type"":[""string"",""null""]},{""name"":""OperationSystemName"",""doc"":""Operation system name, such as 'Windows 8.1 Enterprise 64Bit"",""type"":[""string"",""null""]},{""name"":""OperationSystemVersion"",""doc"":""Operation system version, such as 'Microsoft Windows NT 6.3.9600.0"",""type"":[""string"",""null""]},{""name"":""SystemRAM"",""doc"":""System total ram size(mega byte)"",""type"":""double""},{""name"":""CPUName"",""doc"":""CPU name, such as 'AMD Athlon<tm> II X4 630 Processor"",""type"":[""string"",""null""]},{""name"":""PhysicalCPUCount"",""doc"":""Physical cpu count"",""type"":""int""},{""name"":""GraphicCardName"",""doc"":""Graphic card name, such as 'NVIDIA GeForce 210"",""type"":[""string"",""null""]},{""name"":""GraphicCardCount"",""doc"":""Graphic card count"",""type"":""int""},{""name"":""PrimaryDisplayResolutionWidth"",""doc"":""Primary display resolution width(pixel), such as 1680"",""type"":""long""},{""name"":""PrimaryDisplayResolutionHeight"",""doc"":""Primary display resolution height(pixel), such as 1050"",""type"":""long""},{""name"":""MultiMonitorDesktopResolutionWidth"",""doc"":""Multi-Monitor desktop resolution width(pixel), such as 3360"",""type"":""long""},{""name"":""MultiMonitorDesktopResolutionHeight"",""doc"":""Multi-Monitor desktop resolution height(pixel), such as 1050"",""type"":""long""},{""name"":""FreeHardDriveSpace:"",""doc"":""Free hard drive space(giga byte)"",""type"":""double""},{""name"":""TotalHardDriveSpace:"",""doc"":""Total hard drive space(giga byte)"",""type"":""double""}]}");
		/// <summary>
		/// Named DiagnoseTimestamp rather than Timestamp, unlike the event records.
		/// </summary>
		private string _DiagnoseTimestamp;
		private string _OperationSystemName;
		private string _OperationSystemVersion;
		/// <summary>
		/// Declared with global::System.Double, which is the same type as double in the other
		/// fields.
		/// </summary>
		private global::System.Double _SystemRAM;
		private string _CPUName;
		private int _PhysicalCPUCount;
		private string _GraphicCardName;
		private int _GraphicCardCount;
		private long _PrimaryDisplayResolutionWidth;
		private long _PrimaryDisplayResolutionHeight;
		private long _MultiMonitorDesktopResolutionWidth;
		private long _MultiMonitorDesktopResolutionHeight;
		private double _FreeHardDriveSpace;
		private double _TotalHardDriveSpace;
		public virtual global::Avro.Schema Schema
		{
			get
			{
				return Diagnose._SCHEMA;
			}
		}
		public string DiagnoseTimestamp
		{
			get
			{
				return this._DiagnoseTimestamp;
			}
			set
			{
				this._DiagnoseTimestamp = value;
			}
		}
		public string OperationSystemName
		{
			get
			{
				return this._OperationSystemName;
			}
			set
			{
				this._OperationSystemName = value;
			}
		}
		public string OperationSystemVersion
		{
			get
			{
				return this._OperationSystemVersion;
			}
			set
			{
				this._OperationSystemVersion = value;
			}
		}
		/// <summary>
		/// Holds a double, so fractional megabyte values survive Avro encoding.
		/// </summary>
		public global::System.Double SystemRAM
		{
			get
			{
				return this._SystemRAM;
			}
			set
			{
				this._SystemRAM = value;
			}
		}
		public string CPUName
		{
			get
			{
				return this._CPUName;
			}
			set
			{
				this._CPUName = value;
			}
		}
		public int PhysicalCPUCount
		{
			get
			{
				return this._PhysicalCPUCount;
			}
			set
			{
				this._PhysicalCPUCount = value;
			}
		}
		public string GraphicCardName
		{
			get
			{
				return this._GraphicCardName;
			}
			set
			{
				this._GraphicCardName = value;
			}
		}
		public int GraphicCardCount
		{
			get
			{
				return this._GraphicCardCount;
			}
			set
			{
				this._GraphicCardCount = value;
			}
		}
		public long PrimaryDisplayResolutionWidth
		{
			get
			{
				return this._PrimaryDisplayResolutionWidth;
			}
			set
			{
				this._PrimaryDisplayResolutionWidth = value;
			}
		}
		public long PrimaryDisplayResolutionHeight
		{
			get
			{
				return this._PrimaryDisplayResolutionHeight;
			}
			set
			{
				this._PrimaryDisplayResolutionHeight = value;
			}
		}
		public long MultiMonitorDesktopResolutionWidth
		{
			get
			{
				return this._MultiMonitorDesktopResolutionWidth;
			}
			set
			{
				this._MultiMonitorDesktopResolutionWidth = value;
			}
		}
		public long MultiMonitorDesktopResolutionHeight
		{
			get
			{
				return this._MultiMonitorDesktopResolutionHeight;
			}
			set
			{
				this._MultiMonitorDesktopResolutionHeight = value;
			}
		}
		public double FreeHardDriveSpace
		{
			get
			{
				return this._FreeHardDriveSpace;
			}
			set
			{
				this._FreeHardDriveSpace = value;
			}
		}
		public double TotalHardDriveSpace
		{
			get
			{
				return this._TotalHardDriveSpace;
			}
			set
			{
				this._TotalHardDriveSpace = value;
			}
		}
		/// <summary>
		/// Value-type fields come back boxed as int, long or double, so callers must unbox with the
		/// exact matching type.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.DiagnoseTimestamp;
			case 1: return this.OperationSystemName;
			case 2: return this.OperationSystemVersion;
			case 3: return this.SystemRAM;
			case 4: return this.CPUName;
			case 5: return this.PhysicalCPUCount;
			case 6: return this.GraphicCardName;
			case 7: return this.GraphicCardCount;
			// The four resolution fields are Avro longs and return boxed Int64 values, such as
			// 1680 for a width.
			case 8: return this.PrimaryDisplayResolutionWidth;
			case 9: return this.PrimaryDisplayResolutionHeight;
			case 10: return this.MultiMonitorDesktopResolutionWidth;
			case 11: return this.MultiMonitorDesktopResolutionHeight;
			case 12: return this.FreeHardDriveSpace;
			case 13: return this.TotalHardDriveSpace;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Each cast must match its field type exactly: strings take string or null, positions 5
		/// and 7 need Int32, 8 to 11 need Int64, and 3, 12 and 13 need Double.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.DiagnoseTimestamp = (global::System.String)fieldValue; break;
			case 1: this.OperationSystemName = (global::System.String)fieldValue; break;
			case 2: this.OperationSystemVersion = (global::System.String)fieldValue; break;
			// A boxed float or int here throws InvalidCastException; only a boxed double unboxes,
			// so 16384 must arrive as 16384.0.
			case 3: this.SystemRAM = (global::System.Double)fieldValue; break;
			case 4: this.CPUName = (global::System.String)fieldValue; break;
			case 5: this.PhysicalCPUCount = (global::System.Int32)fieldValue; break;
			case 6: this.GraphicCardName = (global::System.String)fieldValue; break;
			case 7: this.GraphicCardCount = (global::System.Int32)fieldValue; break;
			// Needs a boxed Int64; a boxed int such as 1680 throws InvalidCastException even
			// though it would fit in a long.
			case 8: this.PrimaryDisplayResolutionWidth = (global::System.Int64)fieldValue; break;
			case 9: this.PrimaryDisplayResolutionHeight = (global::System.Int64)fieldValue; break;
			case 10: this.MultiMonitorDesktopResolutionWidth = (global::System.Int64)fieldValue; break;
			case 11: this.MultiMonitorDesktopResolutionHeight = (global::System.Int64)fieldValue; break;
			case 12: this.FreeHardDriveSpace = (global::System.Double)fieldValue; break;
			// Last index; any position from 14 up, or below 0, falls to the default branch and
			// throws.
			case 13: this.TotalHardDriveSpace = (global::System.Double)fieldValue; break;
			default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
