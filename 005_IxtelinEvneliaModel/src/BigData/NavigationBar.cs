/*
 * Holds one navigation event as an Avro specific record: when it happened, which first- and
 * second-level page is shown, and what kind of change it was. Avro's specific reader and writer
 * reach the four values through Get and Put by field position, and Schema gives them the parsed
 * record layout. Positions 0 to 3 in both switches follow the order of the fields in the schema
 * string, so adding or reordering a field means changing the schema, Get and Put together.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class NavigationBar : ISpecificRecord
    {
        /// <summary>
        /// Parsed once, when the type is first used, and shared by every instance through Schema; a
        /// malformed string would make that first use fail with a type initialization error. The
        /// three string fields are unions with null, so they may be left unset, while ActionType is
        /// a plain enum and always has a value.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""NavigationBar"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when got this data"",""type"":[""string"",""null""]},{""name"":""FirstLevelPage"",""doc"":""Current first level page name, for example: GAMES, DEALS, GAMECASTER, BOOST, VR"",""type"":[""string"",""null""]},{""name"":""SecondLevelPage"",""doc"":""Current second level page name, for example: MY GAMES, SYNC SAVEGAMES, FEATURED, EXCLUSIVE, ALL GAMES, RECOMMENDED, WISHLIST, IN-GAME, MEDIA, SHORTCUT KEYS, BOOST, DIAGNOSE, TWEAK, DRFRAG, ALL VR, GUIDE"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""The operation types of NavigationBar"",""type"":{""type"":""enum"",""name"":""NavigationBarActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""CurrentPageChanged""]}}]}");
        private string _Timestamp;
        private string _FirstLevelPage;
        private string _SecondLevelPage;
        private NavigationBarActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return NavigationBar._SCHEMA;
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
        public string FirstLevelPage
        {
            get
            {
                return this._FirstLevelPage;
            }
            set
            {
                this._FirstLevelPage = value;
            }
        }
        public string SecondLevelPage
        {
            get
            {
                return this._SecondLevelPage;
            }
            set
            {
                this._SecondLevelPage = value;
            }
        }
        public NavigationBarActionTypes ActionType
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
        /// Maps a schema position to its property value and boxes the enum; for example Get(2)
        /// returns SecondLevelPage, and Get(4) throws AvroRuntimeException with the text "Bad index
        /// 4 in Get()".
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.FirstLevelPage;
                case 2: return this.SecondLevelPage;
                case 3: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Stores a decoded value by schema position. The string casts accept null, as the union
        /// types allow, but a null at position 3 cannot be unboxed to the enum and throws before
        /// anything is stored.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (global::System.String)fieldValue; break;
                case 1: this.FirstLevelPage = (global::System.String)fieldValue; break;
                case 2: this.SecondLevelPage = (global::System.String)fieldValue; break;
                case 3: this.ActionType = (NavigationBarActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
