// Records one game run: its name, start and end time (UTC) and how it was launched.
// An Avro specific record: its schema, Get and Put keep one field order.
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    /// <summary>
    /// Four fields read and written by position: GameName, StartTime and EndTime are nullable
    /// strings and Mechanism is an enum.
    /// </summary>
    public class LaunchGame : ISpecificRecord
    {
        /// <summary>
        /// Mechanism's symbols go on the wire as indexes: Software 0, SystrayMiniWindow 1,
        /// Externally 2.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""LaunchGame"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""StartTime"",""type"":[""string"",""null""]},{""name"":""EndTime"",""type"":[""string"",""null""]},{""name"":""Mechanism"",""type"":{""type"":""enum"",""name"":""GameLaunchingMechanisms"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Software"",""SystrayMiniWindow"",""Externally""]}}]}");
        private string _GameName;
        /// <summary>
        /// Times are kept as strings; this record neither formats nor parses them, so their form is
        /// whatever the caller stores.
        /// </summary>
        private string _StartTime;
        private string _EndTime;
        /// <summary>
        /// The schema gives Mechanism no null branch, so every written record carries one of the
        /// three symbols.
        /// </summary>
        private GameLaunchingMechanisms _Mechanism;
        public virtual Schema Schema
        {
            get
            {
                return LaunchGame._SCHEMA;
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
        public GameLaunchingMechanisms Mechanism
        {
            get
            {
                return this._Mechanism;
            }
            set
            {
                this._Mechanism = value;
            }
        }
        /// <summary>
        /// Position 3 returns the boxed enum; any position above 3 or below 0 throws.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.GameName;
                case 1: return this.StartTime;
                case 2: return this.EndTime;
                case 3: return this.Mechanism;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// The order must mirror Get: a value read for position 1 lands in StartTime, not EndTime.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.GameName = (string)fieldValue; break;
                case 1: this.StartTime = (string)fieldValue; break;
                case 2: this.EndTime = (string)fieldValue; break;
                // Unboxing to the enum throws on null or on a value of another boxed type.
                case 3: this.Mechanism = (GameLaunchingMechanisms)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
