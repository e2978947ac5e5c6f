/*
 * Captures one boost event as an Avro specific record: when it happened, which game was involved,
 * how many processes were suspended, how much memory was freed and how the boost was triggered.
 * Get and Put translate schema positions 0 to 4 into these properties in the order the schema
 * declares them. Avro's specific writer reads the values through Get, and its reader rebuilds an
 * instance through Put.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	using global::System;
	using Avro;
	using Avro.Specific;
	
	public class Boost : ISpecificRecord
	{
		/// <summary>
		/// SuspendedProcessCount and FreedRAM are Avro ints, so each must fit in a signed 32-bit
		/// integer. The schema documents FreedRAM in megabytes, so freeing 1.5 GB is recorded as
		/// 1536.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"Boost\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when boost\",\"type\":[\"string\",\"null\"]},{\"name\":\"GameName\",\"doc\":\"The game name are boosted automatically\",\"type\":[\"string\",\"null\"]},{\"name\":\"SuspendedProcessCount\",\"doc\":\"Suspended process count\",\"type\":\"int\"},{\"name\":\"FreedRAM\",\"doc\":\"The MB of RAM freed\",\"type\":\"int\"},{\"name\":\"ActionType\",\"doc\":\"[AutoViaMainUI] Automatically because of a game launched via this software��s primary interface, [AutoViaExternally] Automatically because of a game launched externally ,[ManuallyViaMainUI] Manually through the primary user interface of this software ,  [ManuallyViaSystray] Manually through the systray , [ManuallyViaKeyboardShortcut] Manually through a keyboard shortcut\",\"type\":{\"type\":\"enum\",\"name\":\"BoostTypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"AutoViaMainUI\",\"AutoViaExternally\",\"ManuallyViaMainUI\",\"ManuallyViaSystray\",\"ManuallyViaKeyboardShortcut\"]}}]}");
		private string _Timestamp;
		private string _GameName;
		private int _SuspendedProcessCount;
		/// <summary>
		/// Holds the megabyte count as given; nothing here converts from bytes or rejects negative
		/// values.
		/// </summary>
		private int _FreedRAM;
		private BoostTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return Boost._SCHEMA;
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
		public int SuspendedProcessCount
		{
			get
			{
				return this._SuspendedProcessCount;
			}
			set
			{
				this._SuspendedProcessCount = value;
			}
		}
		public int FreedRAM
		{
			get
			{
				return this._FreedRAM;
			}
			set
			{
				this._FreedRAM = value;
			}
		}
		public BoostTypes ActionType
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
		/// Integer and enum fields are returned boxed, and positions outside 0 to 4 throw
		/// AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.GameName;
				case 2: return this.SuspendedProcessCount;
				case 3: return this.FreedRAM;
				case 4: return this.ActionType;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Positions 2 and 3 unbox to Int32, so a boxed long throws InvalidCastException and a null
		/// throws NullReferenceException. Only an exact boxed int is accepted.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (global::System.String)fieldValue; break;
				case 1: this.GameName = (global::System.String)fieldValue; break;
				case 2: this.SuspendedProcessCount = (global::System.Int32)fieldValue; break;
				case 3: this.FreedRAM = (global::System.Int32)fieldValue; break;
				case 4: this.ActionType = (BoostTypes)fieldValue; break;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
