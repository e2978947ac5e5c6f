// Records a game client the user installs or cancels from the client manager.
// An Avro specific record: its schema, Get and Put keep one field order.
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    /// <summary>
    /// Avro's specific writer reads a record through Get and its reader fills one through Put, both
    /// by field position, so the case numbers must follow the order of fields in _SCHEMA.
    /// </summary>
    public class ClientManager : ISpecificRecord
    {
        /// <summary>
        /// Parsed once when the type is first used and shared by every instance through the Schema
        /// property; Timestamp and Name may be null, ActionType may not.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""ClientManager"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""Name"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""ClientManagerActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Install"",""Cancel""]}}]}");
        private string _Timestamp;
        private string _Name;
        /// <summary>
        /// An Avro enum is written as its index in the symbol list: Install as 0, Cancel as 1.
        /// </summary>
        private ClientManagerActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return ClientManager._SCHEMA;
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
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }
        public ClientManagerActionTypes ActionType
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
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.Name;
                case 2: return this.ActionType;
                // Any position other than 0 to 2 throws, so a schema with an extra field fails
                // here until a case is added for it.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (string)fieldValue; break;
                case 1: this.Name = (string)fieldValue; break;
                // Put unboxes with a cast, so a value of the wrong type throws
                // InvalidCastException; null is accepted only for the two string fields.
                case 2: this.ActionType = (ClientManagerActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
