/*
 * Carries one window state change for Avro specific serialization: a timestamp, the window action
 * and the UI it came from. Both enums are embedded in the schema with symbols matching
 * WindowActionTypes and UITypes, so adding, renaming or reordering a member needs the schema text
 * updated too. Get and Put map positions 0 to 2 in schema field order.
 */
using Avro;
using Avro.Specific;
namespace Ixtelin.Evnelia.Model.BigData
{
	public class Window : ISpecificRecord
	{
		/// <summary>
		/// Only Timestamp may be null; ActionType and UIType are non-null enum fields.
		/// </summary>
		public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"Window\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Time when get this data\",\"type\":[\"string\",\"null\"]},{\"name\":\"ActionType\",\"doc\":\"[Maximum] user set window to max size state, [Minmum] user set window to min size state, [Normal] user set window size to normal,[Hide] user hide window, [Show] open window\",\"type\":{\"type\":\"enum\",\"name\":\"WindowActionTypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"Maximum\",\"Minmum\",\"Normal\",\"Hide\",\"Show\"]}},{\"name\":\"UIType\",\"type\":{\"type\":\"enum\",\"name\":\"UITypes\",\"namespace\":\"Ixtelin.Evnelia.Model.BigData\",\"symbols\":[\"MainUI\",\"SystrayMiniWindow\",\"Systray\",\"Auto\"]}}]}");
		private string _Timestamp;
		private WindowActionTypes _ActionType;
		private UITypes _UIType;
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
		public WindowActionTypes ActionType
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
		public UITypes UIType
		{
			get
			{
				return _UIType;
			}
			set
			{
				_UIType = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0:
				return Timestamp;
			case 1:
				return ActionType;
			case 2:
				return UIType;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			}
		}
		/// <summary>
		/// Positions 1 and 2 expect boxed WindowActionTypes and UITypes values, and another type
		/// makes the cast throw. Any position outside 0 to 2 throws AvroRuntimeException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0:
				Timestamp = (string)fieldValue;
				break;
			case 1:
				ActionType = (WindowActionTypes)fieldValue;
				break;
			case 2:
				UIType = (UITypes)fieldValue;
				break;
			default:
				throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			}
		}
	}
}
