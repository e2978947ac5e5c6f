/*
 * Describes one restore event as an Avro specific record: when it happened, which game it concerns
 * and how it was started, either automatically on game exit or manually from the main window, the
 * systray or a keyboard shortcut. Get and Put translate schema positions 0 to 2 into the three
 * properties in the order the fields appear in the schema, and Schema exposes the parsed layout
 * that Avro's reader and writer use to encode them.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class Restore : ISpecificRecord
    {
        /// <summary>
        /// Timestamp and GameName are string-or-null unions carried as free text, with no parsing
        /// or format check in this class; the action enum is named RestoreTypes rather than
        /// following the ActionTypes naming of the sibling records.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""Restore"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when restore"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""The game name are restored automatically"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""[Auto] Automatically because of a game exit,[ManuallyViaMainUI] Manually through the primary user interface of this software ,  [ManuallyViaSystray] Manually through the systray , [ManuallyViaKeyboardShortcut] Manually through a keyboard shortcut"",""type"":{""type"":""enum"",""name"":""RestoreTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Auto"",""ManuallyViaMainUI"",""ManuallyViaSystray"",""ManuallyViaKeyboardShortcut""]}}]}");
        private string _Timestamp;
        private string _GameName;
        private RestoreTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return Restore._SCHEMA;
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
        public RestoreTypes ActionType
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
                case 1: return this.GameName;
                case 2: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// A null at position 2 cannot be unboxed to RestoreTypes and throws, while a null at
        /// position 0 or 1 is stored as is.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (global::System.String)fieldValue; break;
                case 1: this.GameName = (global::System.String)fieldValue; break;
                case 2: this.ActionType = (RestoreTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
