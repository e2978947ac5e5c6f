/*
 * Carries one event of opening a VR content detail page, for Avro specific serialization: a
 * timestamp plus product, publisher and developer names. Avro reaches the four fields only through
 * Get and Put by position. The schema's field order, the switch cases and the properties must
 * therefore stay aligned.
 */
using Avro;
using Avro.Specific;
namespace Ixtelin.Evnelia.Model.BigData
{
	public class VRGoToDetail : ISpecificRecord
	{
		/// <summary>
		/// Parsed once at type initialization and returned by Schema for every instance. Every
		/// field is a string-or-null union, so each property may hold null.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"VRGoToDetail\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when user go to vr content detail page\",\"type\":[\"string\",\"null\"]},{\"name\":\"ProductName\",\"type\":[\"string\",\"null\"]},{\"name\":\"PublisherName\",\"type\":[\"string\",\"null\"]},{\"name\":\"DeveloperName\",\"type\":[\"string\",\"null\"]}]}");
		private string _Timestamp;
		private string _ProductName;
		private string _PublisherName;
		private string _DeveloperName;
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
		public string ProductName
		{
			get
			{
				return _ProductName;
			}
			set
			{
				_ProductName = value;
			}
		}
		public string PublisherName
		{
			get
			{
				return _PublisherName;
			}
			set
			{
				_PublisherName = value;
			}
		}
		public string DeveloperName
		{
			get
			{
				return _DeveloperName;
			}
			set
			{
				_DeveloperName = value;
			}
		}
		/// <summary>
		/// Maps positions 0 to 3 in schema field order; Get(4) throws AvroRuntimeException with the
		/// message Bad index 4 in Get().
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0:
				return Timestamp;
			case 1:
				return ProductName;
			case 2:
				return PublisherName;
			case 3:
				return DeveloperName;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0:
				Timestamp = (string)fieldValue;
				break;
			case 1:
				ProductName = (string)fieldValue;
				break;
			case 2:
				PublisherName = (string)fieldValue;
				break;
			case 3:
				DeveloperName = (string)fieldValue;
				break;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
