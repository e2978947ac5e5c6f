/*
 * Holds one snapshot of FPS overlay settings as an Avro specific record, whose layout is the
 * schema parsed into _SCHEMA. When writing, the Avro library reads each field through Get by its
 * schema position. When reading, it fills an instance through Put, so the switch indices in both
 * methods must follow the schema's field order. The properties only wrap private backing fields
 * and do no checks, so Timestamp can hold any string in any format.
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class FPSConfig : ISpecificRecord
    {
        /// <summary>
        /// Parsed once, the first time the type is used, and shared by every instance. The field
        /// order here (Timestamp 0, IsEnabled 1, DisplayHideShortcut 2, DisplayPosition 3,
        /// ActionType 4) is the contract that Get and Put mirror. Only the two string fields are
        /// unions with null, so the boolean and both enums always carry a value.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""FPSConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when get this data"",""type"":[""string"",""null""]},{""name"":""IsEnabled"",""doc"":""Whether this function is enabled"",""type"":""boolean""},{""name"":""DisplayHideShortcut"",""doc"":""The shortcut to display or hide FPS"",""type"":[""string"",""null""]},{""name"":""DisplayPosition"",""type"":{""type"":""enum"",""name"":""FPSDisplayPositions"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""TopLeft"",""TopRight"",""BottomLeft"",""BottomRight""]}},{""name"":""ActionType"",""doc"":""[Changed] indicate user has changed FPSConfig, [Init] indicate this is the first time get this data"",""type"":{""type"":""enum"",""name"":""FPSConfigActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Changed"",""Init""]}}]}");
        private string _Timestamp;
        private bool _IsEnabled;
        private string _DisplayHideShortcut;
        private FPSDisplayPositions _DisplayPosition;
        private FPSConfigActionTypes _ActionType;
        /// <summary>
        /// Returns the shared static schema, so every instance of this type reports the same Schema
        /// object.
        /// </summary>
        public virtual Schema Schema
        {
            get
            {
                return FPSConfig._SCHEMA;
            }
        }
        /// <summary>
        /// Time when get this data
        /// </summary>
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
        /// <summary>
        /// Whether this function is enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this._IsEnabled;
            }
            set
            {
                this._IsEnabled = value;
            }
        }
        /// <summary>
        /// The shortcut to display or hide FPS
        /// </summary>
        public string DisplayHideShortcut
        {
            get
            {
                return this._DisplayHideShortcut;
            }
            set
            {
                this._DisplayHideShortcut = value;
            }
        }
        /// <summary>
        /// This is a plain enum in the schema rather than a union with null, so a position is
        /// serialized even when IsEnabled is false.
        /// </summary>
        public FPSDisplayPositions DisplayPosition
        {
            get
            {
                return this._DisplayPosition;
            }
            set
            {
                this._DisplayPosition = value;
            }
        }
        /// <summary>
        /// [Changed] indicate user has changed FPSConfig, [Init] indicate this is the first time get this data
        /// </summary>
        public FPSConfigActionTypes ActionType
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
        /// Value-type fields come back boxed, so Get(1) returns the bool as an object. An index
        /// outside 0 to 4, such as Get(5), throws AvroRuntimeException with the message "Bad index
        /// 5 in Get()".
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.IsEnabled;
                case 2: return this.DisplayHideShortcut;
                case 3: return this.DisplayPosition;
                case 4: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Casts or unboxes fieldValue to the property's exact type. Put(1, true) sets IsEnabled,
        /// Put(1, null) throws NullReferenceException on unboxing, and Put(0, 5) throws
        /// InvalidCastException. Put(0, null) stores null, as the schema's union allows.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (string)fieldValue; break;
                case 1: this.IsEnabled = (bool)fieldValue; break;
                case 2: this.DisplayHideShortcut = (string)fieldValue; break;
                case 3: this.DisplayPosition = (FPSDisplayPositions)fieldValue; break;
                case 4: this.ActionType = (FPSConfigActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
