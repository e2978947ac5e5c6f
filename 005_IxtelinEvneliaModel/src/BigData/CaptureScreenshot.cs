/*
 * Records that a screenshot was taken, with its timestamp and game name, as a two-field Avro
 * specific record. Get and Put map position 0 to Timestamp and position 1 to GameName for Avro's
 * writer and reader. Both fields are string-or-null unions, so either may be left null.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	using global::System;
	using Avro;
	using Avro.Specific;
	
	public class CaptureScreenshot : ISpecificRecord
	{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"CaptureScreenshot\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when screenshot is created\",\"type\":[\"string\",\"null\"]},{\"name\":\"GameName\",\"doc\":\"The game name of screenshot\",\"type\":[\"string\",\"null\"]}]}");
		private string _Timestamp;
		private string _GameName;
		public virtual Schema Schema
		{
			get
			{
				return CaptureScreenshot._SCHEMA;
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
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.GameName;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Any position other than 0 or 1 throws AvroRuntimeException, and a value that is not a
		/// string fails the cast.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (global::System.String)fieldValue; break;
				case 1: this.GameName = (global::System.String)fieldValue; break;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
