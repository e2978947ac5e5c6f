/*
 * Records a PlugIn or PlugOut event, together with the time it was observed, as a two-field Avro
 * specific record. Get and Put translate positions 0 and 1 to Timestamp and ActionType in schema
 * order, and any other position throws AvroRuntimeException.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class SimbaPlugEvent : ISpecificRecord
    {
        /// <summary>
        /// Only Timestamp can be null; ActionType is a plain enum with exactly two symbols, so each
        /// record written under this schema holds one of them.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""SimbaPlugEvent"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when got this data"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""The action(PlugIn/PlugOut)"",""type"":{""type"":""enum"",""name"":""SimbaPlugEventActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""PlugIn"",""PlugOut""]}}]}");
        private string _Timestamp;
        private SimbaPlugEventActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return SimbaPlugEvent._SCHEMA;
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
        public SimbaPlugEventActionTypes ActionType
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
                case 1: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// A null at position 1 cannot be unboxed to SimbaPlugEventActionTypes and throws; a null
        /// at position 0 simply clears Timestamp.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (global::System.String)fieldValue; break;
                case 1: this.ActionType = (SimbaPlugEventActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
