// Records the user's profile as first read (Init) and after each change (Changed).
// An Avro specific record: its schema, Get and Put keep one field order.
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    /// <summary>
    /// Twelve fields, serialized by position 0 to 11 in the schema's order: nine are nullable
    /// strings, Age is a plain int, and Gender and ActionType are enums.
    /// </summary>
    public class Profile : ISpecificRecord
    {
        /// <summary>
        /// Gender symbols encode as Male 0 and Female 1, and ActionType as Changed 0 and Init 1;
        /// every text field's union lists string before null.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""Profile"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""NickName"",""type"":[""string"",""null""]},{""name"":""FirstName"",""type"":[""string"",""null""]},{""name"":""LastName"",""type"":[""string"",""null""]},{""name"":""AboutMe"",""type"":[""string"",""null""]},{""name"":""Age"",""type"":""int""},{""name"":""BirthDay"",""type"":[""string"",""null""]},{""name"":""City"",""type"":[""string"",""null""]},{""name"":""Country"",""type"":[""string"",""null""]},{""name"":""Gender"",""type"":{""type"":""enum"",""name"":""Genders"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Male"",""Female""]}},{""name"":""Language"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""ProfileActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Changed"",""Init""]}}]}");
        private string _Timestamp;
        private string _NickName;
        private string _FirstName;
        private string _LastName;
        private string _AboutMe;
        /// <summary>
        /// Age has no null branch, so an age that was never set is written as 0.
        /// </summary>
        private int _Age;
        /// <summary>
        /// BirthDay is free text; the record does not check that it agrees with Age.
        /// </summary>
        private string _BirthDay;
        private string _City;
        private string _Country;
        /// <summary>
        /// Neither enum field can be null in the schema, so every record carries a gender and an
        /// action symbol.
        /// </summary>
        private Genders _Gender;
        private string _Language;
        private ProfileActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return Profile._SCHEMA;
            }
        }
        /// <summary>
        /// Timestamp is a free-form string; a record with a null timestamp still serializes through
        /// the null branch.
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
        public string NickName
        {
            get
            {
                return this._NickName;
            }
            set
            {
                this._NickName = value;
            }
        }
        public string FirstName
        {
            get
            {
                return this._FirstName;
            }
            set
            {
                this._FirstName = value;
            }
        }
        public string LastName
        {
            get
            {
                return this._LastName;
            }
            set
            {
                this._LastName = value;
            }
        }
        public string AboutMe
        {
            get
            {
                return this._AboutMe;
            }
            set
            {
                this._AboutMe = value;
            }
        }
        /// <summary>
        /// No range check; a negative age is stored and written as given.
        /// </summary>
        public int Age
        {
            get
            {
                return this._Age;
            }
            set
            {
                this._Age = value;
            }
        }
        public string BirthDay
        {
            get
            {
                return this._BirthDay;
            }
            set
            {
                this._BirthDay = value;
            }
        }
        public string City
        {
            get
            {
                return this._City;
            }
            set
            {
                this._City = value;
            }
        }
        public string Country
        {
            get
            {
                return this._Country;
            }
            set
            {
                this._Country = value;
            }
        }
        public Genders Gender
        {
            get
            {
                return this._Gender;
            }
            set
            {
                this._Gender = value;
            }
        }
        public string Language
        {
            get
            {
                return this._Language;
            }
            set
            {
                this._Language = value;
            }
        }
        public ProfileActionTypes ActionType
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
        /// Value types come back boxed: position 5 yields a boxed int, and positions 9 and 11 yield
        /// boxed enums.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.NickName;
                case 2: return this.FirstName;
                case 3: return this.LastName;
                case 4: return this.AboutMe;
                case 5: return this.Age;
                case 6: return this.BirthDay;
                case 7: return this.City;
                case 8: return this.Country;
                case 9: return this.Gender;
                case 10: return this.Language;
                case 11: return this.ActionType;
                // Position 12 or any negative index throws.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// For each position, Put must set the property that Get returns there; a mismatch silently
        /// moves values between fields when reading.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (string)fieldValue; break;
                case 1: this.NickName = (string)fieldValue; break;
                case 2: this.FirstName = (string)fieldValue; break;
                case 3: this.LastName = (string)fieldValue; break;
                case 4: this.AboutMe = (string)fieldValue; break;
                // Unboxing needs an exact boxed int: a boxed long throws InvalidCastException and
                // null throws NullReferenceException.
                case 5: this.Age = (int)fieldValue; break;
                case 6: this.BirthDay = (string)fieldValue; break;
                case 7: this.City = (string)fieldValue; break;
                case 8: this.Country = (string)fieldValue; break;
                // The same unboxing rule applies to both enums: a null here throws rather than
                // leaving the field unset.
                case 9: this.Gender = (Genders)fieldValue; break;
                case 10: this.Language = (string)fieldValue; break;
                case 11: this.ActionType = (ProfileActionTypes)fieldValue; break;
                // Like Get, any index outside 0 to 11 throws.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
