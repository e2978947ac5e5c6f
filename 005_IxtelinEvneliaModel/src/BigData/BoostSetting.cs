/*
 * Records the user's boost configuration as an Avro specific record, sent either as the first
 * snapshot or after the user changes it. Besides a timestamp, it carries the automatic-boost flag,
 * three hotkey strings, the boost mode and three string lists for processes, services and other
 * settings. Avro's specific writer pulls each of the ten fields through Get by schema position,
 * and the reader rebuilds an instance through Put. The schema, Get and Put must therefore keep the
 * same order.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	using global::System;
	using global::System.Collections.Generic;
	using Avro;
	using Avro.Specific;
	
	public class BoostSetting : ISpecificRecord
	{
		/// <summary>
		/// The three array fields have items that are unions of string and null, so single entries
		/// may be null. The arrays themselves are not unions with null, so each list must be
		/// assigned before the record is written; an empty list is a valid Avro array.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"BoostSetting\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Time when get this data\",\"type\":[\"string\",\"null\"]},{\"name\":\"AutomaticBoost\",\"type\":\"boolean\"},{\"name\":\"BoostHotkey\",\"doc\":\"The hotkey use to boost\",\"type\":[\"string\",\"null\"]},{\"name\":\"RestoreHotkey\",\"doc\":\"The hotkey use to restore\",\"type\":[\"string\",\"null\"]},{\"name\":\"ExitGameDesktopHotkey\",\"doc\":\"The hotkey use to exit game desktop\",\"type\":[\"string\",\"null\"]},{\"name\":\"BoostMode\",\"doc\":\"The boost mode\",\"type\":{\"type\":\"enum\",\"name\":\"BoostModes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"Recommend\",\"Custom\"]}},{\"name\":\"BoostProcesses\",\"type\":{\"type\":\"array\",\"items\":[\"string\",\"null\"]}},{\"name\":\"BoostServices\",\"type\":{\"type\":\"array\",\"items\":[\"string\",\"null\"]}},{\"name\":\"OtherSettings\",\"type\":{\"type\":\"array\",\"items\":[\"string\",\"null\"]}},{\"name\":\"ActionType\",\"doc\":\"[Changed] indicate user has changed boost setting, [Init] indicate this is the first time get this data\",\"type\":{\"type\":\"enum\",\"name\":\"BoostSettingActionTypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"Changed\",\"Init\"]}}]}");
		private string _Timestamp;
		private bool _AutomaticBoost;
		private string _BoostHotkey;
		private string _RestoreHotkey;
		private string _ExitGameDesktopHotkey;
		private BoostModes _BoostMode;
		/// <summary>
		/// The list setters store the caller's reference without copying it. Later changes to that
		/// list therefore show up in this record until it is written.
		/// </summary>
		private IList<string> _BoostProcesses;
		private IList<string> _BoostServices;
		private IList<string> _OtherSettings;
		private BoostSettingActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return BoostSetting._SCHEMA;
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
		public bool AutomaticBoost
		{
			get
			{
				return this._AutomaticBoost;
			}
			set
			{
				this._AutomaticBoost = value;
			}
		}
		public string BoostHotkey
		{
			get
			{
				return this._BoostHotkey;
			}
			set
			{
				this._BoostHotkey = value;
			}
		}
		public string RestoreHotkey
		{
			get
			{
				return this._RestoreHotkey;
			}
			set
			{
				this._RestoreHotkey = value;
			}
		}
		public string ExitGameDesktopHotkey
		{
			get
			{
				return this._ExitGameDesktopHotkey;
			}
			set
			{
				this._ExitGameDesktopHotkey = value;
			}
		}
		public BoostModes BoostMode
		{
			get
			{
				return this._BoostMode;
			}
			set
			{
				this._BoostMode = value;
			}
		}
		public IList<string> BoostProcesses
		{
			get
			{
				return this._BoostProcesses;
			}
			set
			{
				this._BoostProcesses = value;
			}
		}
		public IList<string> BoostServices
		{
			get
			{
				return this._BoostServices;
			}
			set
			{
				this._BoostServices = value;
			}
		}
		public IList<string> OtherSettings
		{
			get
			{
				return this._OtherSettings;
			}
			set
			{
				this._OtherSettings = value;
			}
		}
		public BoostSettingActionTypes ActionType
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
		/// Positions 0 to 9 match the schema. The lists are returned as the stored references, and
		/// any other position throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.AutomaticBoost;
				case 2: return this.BoostHotkey;
				case 3: return this.RestoreHotkey;
				case 4: return this.ExitGameDesktopHotkey;
				case 5: return this.BoostMode;
				case 6: return this.BoostProcesses;
				case 7: return this.BoostServices;
				case 8: return this.OtherSettings;
				case 9: return this.ActionType;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Positions 6 to 8 cast to IList&lt;string&gt;, so the supplied object must implement that
		/// generic interface; a non-generic collection throws InvalidCastException. For example,
		/// Put(1, true) turns AutomaticBoost on and leaves every other field unchanged.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (global::System.String)fieldValue; break;
				case 1: this.AutomaticBoost = (global::System.Boolean)fieldValue; break;
				case 2: this.BoostHotkey = (global::System.String)fieldValue; break;
				case 3: this.RestoreHotkey = (global::System.String)fieldValue; break;
				case 4: this.ExitGameDesktopHotkey = (global::System.String)fieldValue; break;
				case 5: this.BoostMode = (BoostModes)fieldValue; break;
				case 6: this.BoostProcesses = (IList<global::System.String>)fieldValue; break;
				case 7: this.BoostServices = (IList<global::System.String>)fieldValue; break;
				case 8: this.OtherSettings = (IList<global::System.String>)fieldValue; break;
				case 9: this.ActionType = (BoostSettingActionTypes)fieldValue; break;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
