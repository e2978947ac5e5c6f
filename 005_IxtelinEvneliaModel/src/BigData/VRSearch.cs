/*
 * Carries one VR search event for Avro specific serialization: a timestamp and the search key,
 * both string-or-null. Get and Put expose them at positions 0 and 1 in schema order.
 */
using Avro;
using Avro.Specific;
namespace Ixtelin.Evnelia.Model.BigData
{
	public class VRSearch : ISpecificRecord
	{
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"VRSearch\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when user search vr content\",\"type\":[\"string\",\"null\"]},{\"name\":\"Key\",\"doc\":\"The user search key\",\"type\":[\"string\",\"null\"]}]}");
		private string _Timestamp;
		private string _Key;
		public virtual Schema Schema
		{
			get
			{
				return _SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return _Timestamp;
			}
			set
			{
				_Timestamp = value;
			}
		}
		public string Key
		{
			get
			{
				return _Key;
			}
			set
			{
				_Key = value;
			}
		}
		/// <summary>
		/// Any position other than 0 or 1 throws AvroRuntimeException, for example Bad index 2 in
		/// Get().
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0:
				return Timestamp;
			case 1:
				return Key;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Both cases cast to string, so null is kept but a non-string value throws.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0:
				Timestamp = (string)fieldValue;
				break;
			case 1:
				Key = (string)fieldValue;
				break;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
