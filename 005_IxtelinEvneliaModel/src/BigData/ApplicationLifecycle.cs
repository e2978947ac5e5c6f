/*
 * Holds one application start or quit event as an Avro specific record so Avro's specific writer
 * and reader can serialize it. The parsed schema declares four fields in order, and Get and Put
 * map the same positions (0 Timestamp, 1 ActionType, 2 IsProVersion, 3 UIType) onto the
 * properties. The writer reads values through Get and the reader fills a new instance through Put,
 * both by schema position. The field order in _SCHEMA, Get and Put must therefore stay identical,
 * or values are written under the wrong field names.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	using global::System;
	using Avro;
	using Avro.Specific;
	
	public class ApplicationLifecycle : ISpecificRecord
	{
		/// <summary>
		/// Parsed once, when the class is first used, and returned by the Schema property of every
		/// instance. Only Timestamp is a union with null, so it alone may be left unset.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"ApplicationLifecycle\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Time when get this data\",\"type\":[\"string\",\"null\"]},{\"name\":\"ActionType\",\"doc\":\"[Startup] this application is start, [Quit] user quit application\",\"type\":{\"type\":\"enum\",\"name\":\"ApplicationLifecycleActionTypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"Startup\",\"Quit\"]}},{\"name\":\"IsProVersion\",\"doc\":\"Is pro version\",\"type\":\"boolean\"},{\"name\":\"UIType\",\"type\":{\"type\":\"enum\",\"name\":\"UITypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"MainUI\",\"SystrayMiniWindow\",\"Systray\",\"Auto\"]}}]}");
		private string _Timestamp;
		private ApplicationLifecycleActionTypes _ActionType;
		private bool _IsProVersion;
		private UITypes _UIType;
		public virtual Schema Schema
		{
			get
			{
				return ApplicationLifecycle._SCHEMA;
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
		public ApplicationLifecycleActionTypes ActionType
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
		public bool IsProVersion
		{
			get
			{
				return this._IsProVersion;
			}
			set
			{
				this._IsProVersion = value;
			}
		}
		public UITypes UIType
		{
			get
			{
				return this._UIType;
			}
			set
			{
				this._UIType = value;
			}
		}
		/// <summary>
		/// Value-type fields are returned boxed, and any position outside 0 to 3 throws
		/// AvroRuntimeException instead of returning null.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.ActionType;
				case 2: return this.IsProVersion;
				case 3: return this.UIType;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Each cast is an unboxing or reference cast with no conversion, so the object must
		/// already be a string, the enum value or a bool. A null at position 2 throws
		/// NullReferenceException when unboxed.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (global::System.String)fieldValue; break;
				case 1: this.ActionType = (ApplicationLifecycleActionTypes)fieldValue; break;
				case 2: this.IsProVersion = (global::System.Boolean)fieldValue; break;
				case 3: this.UIType = (UITypes)fieldValue; break;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
