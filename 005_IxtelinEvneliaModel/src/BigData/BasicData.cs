/*
 * Records a snapshot of the machine and the basic settings as an Avro specific record. Its nine
 * fields cover a timestamp, version and operating system strings, a MAC address string, three
 * on/off flags and an action type that marks the snapshot as the first one or as following a
 * change. Avro's specific writer reads each field through Get by its schema position, and the
 * reader fills a fresh instance through Put. The schema, Get and Put must keep the same field
 * order.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	using global::System;
	using Avro;
	using Avro.Specific;
	
	public class BasicData : ISpecificRecord
	{
		/// <summary>
		/// Parsed once per process and shared by all instances through the Schema property. The
		/// five string fields are unions with null, so any of them may stay unset. The three
		/// booleans are not nullable and are written as false if never assigned, and ActionType
		/// always holds a value of its enum type.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"BasicData\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when get this data\",\"type\":[\"string\",\"null\"]},{\"name\":\"CortexVersion\",\"type\":[\"string\",\"null\"]},{\"name\":\"OperationSystemName\",\"doc\":\"Operation system name, such as  'Windows 8.1 Enterprise 64Bit\",\"type\":[\"string\",\"null\"]},{\"name\":\"OperationSystemVersion\",\"doc\":\"Operation system version, such as  'Microsoft Windows NT 6.3.9600.0\",\"type\":[\"string\",\"null\"]},{\"name\":\"MacAddress\",\"doc\":\"The mac address of this marchine\",\"type\":[\"string\",\"null\"]},{\"name\":\"StartWithWindows\",\"type\":\"boolean\"},{\"name\":\"MinmumToSystemTrayWhenStartWithWindows\",\"type\":\"boolean\"},{\"name\":\"EnableSound\",\"doc\":\"Whether play sound effect\",\"type\":\"boolean\"},{\"name\":\"ActionType\",\"doc\":\"Changed indicate user has changed basic setting, Init indicate this is the first time get this data\",\"type\":{\"type\":\"enum\",\"name\":\"BasicDataActionTypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"Changed\",\"Init\"]}}]}");
		private string _Timestamp;
		private string _CortexVersion;
		private string _OperationSystemName;
		private string _OperationSystemVersion;
		/// <summary>
		/// Kept as a plain string, and nothing in this class checks its format.
		/// </summary>
		private string _MacAddress;
		private bool _StartWithWindows;
		/// <summary>
		/// The property name is spelled exactly like the schema field. Readers of the serialized
		/// data see only the schema name, because Get and Put work by position. Renaming the C#
		/// property alone changes nothing in the output, but renaming the schema field does.
		/// </summary>
		private bool _MinmumToSystemTrayWhenStartWithWindows;
		private bool _EnableSound;
		private BasicDataActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return BasicData._SCHEMA;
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
		public string CortexVersion
		{
			get
			{
				return this._CortexVersion;
			}
			set
			{
				this._CortexVersion = value;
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
		public string MacAddress
		{
			get
			{
				return this._MacAddress;
			}
			set
			{
				this._MacAddress = value;
			}
		}
		public bool StartWithWindows
		{
			get
			{
				return this._StartWithWindows;
			}
			set
			{
				this._StartWithWindows = value;
			}
		}
		public bool MinmumToSystemTrayWhenStartWithWindows
		{
			get
			{
				return this._MinmumToSystemTrayWhenStartWithWindows;
			}
			set
			{
				this._MinmumToSystemTrayWhenStartWithWindows = value;
			}
		}
		public bool EnableSound
		{
			get
			{
				return this._EnableSound;
			}
			set
			{
				this._EnableSound = value;
			}
		}
		public BasicDataActionTypes ActionType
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
		/// Positions 0 to 8 follow the schema order. Booleans and the enum come back boxed, and any
		/// other position throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.CortexVersion;
				case 2: return this.OperationSystemName;
				case 3: return this.OperationSystemVersion;
				case 4: return this.MacAddress;
				case 5: return this.StartWithWindows;
				case 6: return this.MinmumToSystemTrayWhenStartWithWindows;
				case 7: return this.EnableSound;
				case 8: return this.ActionType;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Values are cast directly to each field's type with no conversion, so a null at positions
		/// 5 to 8 throws when it is unboxed. For example, Put(7, true) sets only EnableSound, and
		/// Put(9, x) throws AvroRuntimeException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (global::System.String)fieldValue; break;
				case 1: this.CortexVersion = (global::System.String)fieldValue; break;
				case 2: this.OperationSystemName = (global::System.String)fieldValue; break;
				case 3: this.OperationSystemVersion = (global::System.String)fieldValue; break;
				case 4: this.MacAddress = (global::System.String)fieldValue; break;
				case 5: this.StartWithWindows = (global::System.Boolean)fieldValue; break;
				case 6: this.MinmumToSystemTrayWhenStartWithWindows = (global::System.Boolean)fieldValue; break;
				case 7: this.EnableSound = (global::System.Boolean)fieldValue; break;
				case 8: this.ActionType = (BasicDataActionTypes)fieldValue; break;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
