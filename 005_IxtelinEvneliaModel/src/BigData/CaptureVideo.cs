/*
 * Records one video capture as an Avro specific record with its start time, end time and game
 * name, all string-or-null unions. Get and Put map positions 0, 1 and 2 to StartTime, EndTime and
 * GameName in schema order for Avro's writer and reader.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	using global::System;
	using Avro;
	using Avro.Specific;
	
	public class CaptureVideo : ISpecificRecord
	{
		/// <summary>
		/// Start and end are separate unions, so EndTime may be null while StartTime is set.
		/// Nothing here checks that the end comes after the start or parses either string as a
		/// time.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"CaptureVideo\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"StartTime\",\"doc\":\"Timestamp when video capture start\",\"type\":[\"string\",\"null\"]},{\"name\":\"EndTime\",\"doc\":\"Timestamp when video capture end\",\"type\":[\"string\",\"null\"]},{\"name\":\"GameName\",\"doc\":\"The game name of video\",\"type\":[\"string\",\"null\"]}]}");
		private string _StartTime;
		private string _EndTime;
		private string _GameName;
		public virtual Schema Schema
		{
			get
			{
				return CaptureVideo._SCHEMA;
			}
		}
		public string StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				this._StartTime = value;
			}
		}
		public string EndTime
		{
			get
			{
				return this._EndTime;
			}
			set
			{
				this._EndTime = value;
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
				case 0: return this.StartTime;
				case 1: return this.EndTime;
				case 2: return this.GameName;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// A position outside 0 to 2 throws AvroRuntimeException, and a value that is not a string
		/// fails the cast.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.StartTime = (global::System.String)fieldValue; break;
				case 1: this.EndTime = (global::System.String)fieldValue; break;
				case 2: this.GameName = (global::System.String)fieldValue; break;
				default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
