// Records the GameCaster shortcut keys that the other GameCaster config records don't carry.
// An Avro specific record: its schema, Get and Put keep one field order.
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    /// <summary>
    /// Seven string properties, each backed by a private field and exposed to the Avro library by
    /// position: Get and Put map positions 0 to 6 onto them in the schema's order.
    /// </summary>
    public class GameCasterShortcutKeyConfig : ISpecificRecord
    {
        /// <summary>
        /// Every field is a union of string and null with string listed first, so any key may be
        /// left null; the schema is parsed once and shared by all instances.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""GameCasterShortcutKeyConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""ShowHideAnnotationShortcutKey"",""type"":[""string"",""null""]},{""name"":""ClickableOverlayShortcutKey"",""type"":[""string"",""null""]},{""name"":""MuteUnmuteSystemAudioShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideTwitchCommercialShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideTwitchChatShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideWebcamShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideBRBShortcutKey"",""type"":[""string"",""null""]}]}");
        /// <summary>
        /// Fields start out null, so a record written without setting a key carries the null branch
        /// for it rather than an empty string.
        /// </summary>
        private string _ShowHideAnnotationShortcutKey;
        private string _ClickableOverlayShortcutKey;
        private string _MuteUnmuteSystemAudioShortcutKey;
        private string _ShowHideTwitchCommercialShortcutKey;
        private string _ShowHideTwitchChatShortcutKey;
        private string _ShowHideWebcamShortcutKey;
        private string _ShowHideBRBShortcutKey;
        /// <summary>
        /// Returns the shared static schema, so all instances describe themselves with the same
        /// parsed object.
        /// </summary>
        public virtual Schema Schema
        {
            get
            {
                return GameCasterShortcutKeyConfig._SCHEMA;
            }
        }
        /// <summary>
        /// Plain properties with no checks; any string, including an empty one, is stored as given.
        /// </summary>
        public string ShowHideAnnotationShortcutKey
        {
            get
            {
                return this._ShowHideAnnotationShortcutKey;
            }
            set
            {
                this._ShowHideAnnotationShortcutKey = value;
            }
        }
        public string ClickableOverlayShortcutKey
        {
            get
            {
                return this._ClickableOverlayShortcutKey;
            }
            set
            {
                this._ClickableOverlayShortcutKey = value;
            }
        }
        public string MuteUnmuteSystemAudioShortcutKey
        {
            get
            {
                return this._MuteUnmuteSystemAudioShortcutKey;
            }
            set
            {
                this._MuteUnmuteSystemAudioShortcutKey = value;
            }
        }
        public string ShowHideTwitchCommercialShortcutKey
        {
            get
            {
                return this._ShowHideTwitchCommercialShortcutKey;
            }
            set
            {
                this._ShowHideTwitchCommercialShortcutKey = value;
            }
        }
        public string ShowHideTwitchChatShortcutKey
        {
            get
            {
                return this._ShowHideTwitchChatShortcutKey;
            }
            set
            {
                this._ShowHideTwitchChatShortcutKey = value;
            }
        }
        public string ShowHideWebcamShortcutKey
        {
            get
            {
                return this._ShowHideWebcamShortcutKey;
            }
            set
            {
                this._ShowHideWebcamShortcutKey = value;
            }
        }
        public string ShowHideBRBShortcutKey
        {
            get
            {
                return this._ShowHideBRBShortcutKey;
            }
            set
            {
                this._ShowHideBRBShortcutKey = value;
            }
        }
        /// <summary>
        /// Case numbers follow the schema: 0 is ShowHideAnnotationShortcutKey and 6 is
        /// ShowHideBRBShortcutKey. Reordering either side without the other swaps values on the
        /// wire.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.ShowHideAnnotationShortcutKey;
                case 1: return this.ClickableOverlayShortcutKey;
                case 2: return this.MuteUnmuteSystemAudioShortcutKey;
                case 3: return this.ShowHideTwitchCommercialShortcutKey;
                case 4: return this.ShowHideTwitchChatShortcutKey;
                case 5: return this.ShowHideWebcamShortcutKey;
                case 6: return this.ShowHideBRBShortcutKey;
                // Positions outside 0 to 6 throw AvroRuntimeException naming the bad index.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Called field by field while a record is read back; each case must set the same property
        /// that Get returns for that position.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                // Casting null to string succeeds, so the null branch of each union reads back as
                // a null property.
                case 0: this.ShowHideAnnotationShortcutKey = (string)fieldValue; break;
                case 1: this.ClickableOverlayShortcutKey = (string)fieldValue; break;
                case 2: this.MuteUnmuteSystemAudioShortcutKey = (string)fieldValue; break;
                case 3: this.ShowHideTwitchCommercialShortcutKey = (string)fieldValue; break;
                case 4: this.ShowHideTwitchChatShortcutKey = (string)fieldValue; break;
                case 5: this.ShowHideWebcamShortcutKey = (string)fieldValue; break;
                case 6: this.ShowHideBRBShortcutKey = (string)fieldValue; break;
                // Same range check as Get, so a schema with more fields than these seven fails
                // when the eighth value arrives.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
