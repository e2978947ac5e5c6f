/*
 * Carries one VR device event for Avro specific serialization: a timestamp, a device name and
 * whether the device was added or deleted. Get and Put map positions 0 to 2 to those fields in
 * schema order, and any other position throws AvroRuntimeException.
 */
using Avro;
using Avro.Specific;
namespace Ixtelin.Evnelia.Model.BigData
{
	public class VRDevice : ISpecificRecord
	{
		/// <summary>
		/// The embedded enum lists Add then Delete, matching VRDeviceActionTypes member for member,
		/// so change both together; Timestamp and DeviceName may be null, ActionType may not.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"VRDevice\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when user comment this vr content\",\"type\":[\"string\",\"null\"]},{\"name\":\"DeviceName\",\"type\":[\"string\",\"null\"]},{\"name\":\"ActionType\",\"doc\":\"[Add] user add device, [Delete] user delete device\",\"type\":{\"type\":\"enum\",\"name\":\"VRDeviceActionTypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"Add\",\"Delete\"]}}]}");
		private string _Timestamp;
		private string _DeviceName;
		private VRDeviceActionTypes _ActionType;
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
		public string DeviceName
		{
			get
			{
				return _DeviceName;
			}
			set
			{
				_DeviceName = value;
			}
		}
		public VRDeviceActionTypes ActionType
		{
			get
			{
				return _ActionType;
			}
			set
			{
				_ActionType = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0:
				return Timestamp;
			case 1:
				return DeviceName;
			case 2:
				return ActionType;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Position 2 expects a boxed VRDeviceActionTypes; any other type makes the cast throw.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0:
				Timestamp = (string)fieldValue;
				break;
			case 1:
				DeviceName = (string)fieldValue;
				break;
			case 2:
				ActionType = (VRDeviceActionTypes)fieldValue;
				break;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
