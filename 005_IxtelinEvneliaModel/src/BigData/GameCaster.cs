/*
 * Carries one GameCaster recording, streaming or capture event as an Avro specific record, with
 * its layout fixed by the schema parsed into _SCHEMA. Serialization reads the fields through Get
 * and deserialization writes them through Put, both by position, so the seven switch cases must
 * stay aligned with the schema's field order. The properties just store and return backing fields.
 * Nothing here ties ServiceType or ExternalDevice to ActionType, so callers decide what to fill in
 * for each action.
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class GameCaster : ISpecificRecord
    {
        /// <summary>
        /// Field positions are Timestamp 0, SessionID 1, GameName 2, ExternalDevice 3,
        /// IsWinonaExsit 4, ServiceType 5 and ActionType 6. Reordering fields here without changing
        /// Get and Put would shift each value into the wrong field. The four strings are unions
        /// with null, while the boolean and the two enums are required.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""GameCaster"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when got this data"",""type"":[""string"",""null""]},{""name"":""SessionID"",""doc"":""The unique Id when streaming or recording"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""Game Name"",""type"":[""string"",""null""]},{""name"":""ExternalDevice"",""doc"":""The name of external device use to get video, this field only available when ActionType is StartRecording or StartStreaming"",""type"":[""string"",""null""]},{""name"":""IsWinonaExsit"",""type"":""boolean""},{""name"":""ServiceType"",""doc"":""The service type of this streaming, this field only available when ActionType is StartStreaming"",""type"":{""type"":""enum"",""name"":""StreamingServiceTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Twitch"",""Youtube"",""Azubu"",""IxtelinTV"",""Hitbox"",""CustomRTMP""]}},{""name"":""ActionType"",""doc"":""The operation types of GameCaster module"",""type"":{""type"":""enum"",""name"":""GameCasterActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""StartRecording"",""StopRecording"",""StartStreaming"",""StopStreaming"",""CaptureImage""]}}]}");
        private string _Timestamp;
        private string _SessionID;
        private string _GameName;
        private string _ExternalDevice;
        private bool _IsWinonaExsit;
        /// <summary>
        /// ServiceType is a plain enum rather than a union with null, so a value is always
        /// serialized, including for actions other than StartStreaming. If it is never assigned, it
        /// holds the C# default value of its enum type.
        /// </summary>
        private StreamingServiceTypes _ServiceType;
        private GameCasterActionTypes _ActionType;
        /// <summary>
        /// Hands back the single static schema that all instances share.
        /// </summary>
        public virtual Schema Schema
        {
            get
            {
                return GameCaster._SCHEMA;
            }
        }
        /// <summary>
        /// Time when got this data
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
        /// The unique Id when streaming or recording
        /// </summary>
        public string SessionID
        {
            get
            {
                return this._SessionID;
            }
            set
            {
                this._SessionID = value;
            }
        }
        /// <summary>
        /// Game Name
        /// </summary>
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
        /// <summary>
        /// The name of external device use to get video, this field only available when ActionType is StartRecording or StartStreaming
        /// </summary>
        public string ExternalDevice
        {
            get
            {
                return this._ExternalDevice;
            }
            set
            {
                this._ExternalDevice = value;
            }
        }
        /// <summary>
        /// This is a required boolean in the schema, so an instance that never sets it writes
        /// false.
        /// </summary>
        public bool IsWinonaExsit
        {
            get
            {
                return this._IsWinonaExsit;
            }
            set
            {
                this._IsWinonaExsit = value;
            }
        }
        /// <summary>
        /// The service type of this streaming, this field only available when ActionType is StartStreaming
        /// </summary>
        public StreamingServiceTypes ServiceType
        {
            get
            {
                return this._ServiceType;
            }
            set
            {
                this._ServiceType = value;
            }
        }
        /// <summary>
        /// The operation types of GameCaster module
        /// </summary>
        public GameCasterActionTypes ActionType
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
        /// Get(4) returns IsWinonaExsit boxed as an object, and Get(6) returns the boxed
        /// ActionType. Indices below 0 or above 6 throw AvroRuntimeException naming the bad index.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.SessionID;
                case 2: return this.GameName;
                case 3: return this.ExternalDevice;
                case 4: return this.IsWinonaExsit;
                case 5: return this.ServiceType;
                case 6: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// The string positions accept null or a string, and any other type throws
        /// InvalidCastException. Positions 4, 5 and 6 unbox, so passing null there throws
        /// NullReferenceException before anything is assigned.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (string)fieldValue; break;
                case 1: this.SessionID = (string)fieldValue; break;
                case 2: this.GameName = (string)fieldValue; break;
                case 3: this.ExternalDevice = (string)fieldValue; break;
                case 4: this.IsWinonaExsit = (bool)fieldValue; break;
                case 5: this.ServiceType = (StreamingServiceTypes)fieldValue; break;
                case 6: this.ActionType = (GameCasterActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
