/*
 * Captures the GameCaster general settings as an Avro specific record: overlay visibility, game
 * switching, the logo and BRB screen flags, and an overlay shortcut key. Serialization and
 * deserialization go through Get and Put by field position, which must follow the order in the
 * schema parsed into _SCHEMA. The record has no timestamp or action type field, so each instance
 * is a flat set of six booleans and one nullable string.
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class GameCasterBasicConfig : ISpecificRecord
    {
        /// <summary>
        /// Positions run IsEnableGamecaster 0, IsShowOverlayByDefault 1,
        /// IsIncludeOverlayInStreamsAndCaptures 2, ShowHideOverlayShortcutKey 3,
        /// IsAllowGameSwitching 4, IsShowPersonalisedLogo 5 and IsShowBRBScreen 6. Only position 3
        /// is a union with null, so it is the one field that may be null when written.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""GameCasterBasicConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""IsEnableGamecaster"",""type"":""boolean""},{""name"":""IsShowOverlayByDefault"",""type"":""boolean""},{""name"":""IsIncludeOverlayInStreamsAndCaptures"",""type"":""boolean""},{""name"":""ShowHideOverlayShortcutKey"",""type"":[""string"",""null""]},{""name"":""IsAllowGameSwitching"",""type"":""boolean""},{""name"":""IsShowPersonalisedLogo"",""type"":""boolean""},{""name"":""IsShowBRBScreen"",""type"":""boolean""}]}");
        private bool _IsEnableGamecaster;
        private bool _IsShowOverlayByDefault;
        private bool _IsIncludeOverlayInStreamsAndCaptures;
        private string _ShowHideOverlayShortcutKey;
        private bool _IsAllowGameSwitching;
        private bool _IsShowPersonalisedLogo;
        private bool _IsShowBRBScreen;
        /// <summary>
        /// Returns the one static schema that every instance shares.
        /// </summary>
        public virtual Schema Schema
        {
            get
            {
                return GameCasterBasicConfig._SCHEMA;
            }
        }
        public bool IsEnableGamecaster
        {
            get
            {
                return this._IsEnableGamecaster;
            }
            set
            {
                this._IsEnableGamecaster = value;
            }
        }
        public bool IsShowOverlayByDefault
        {
            get
            {
                return this._IsShowOverlayByDefault;
            }
            set
            {
                this._IsShowOverlayByDefault = value;
            }
        }
        public bool IsIncludeOverlayInStreamsAndCaptures
        {
            get
            {
                return this._IsIncludeOverlayInStreamsAndCaptures;
            }
            set
            {
                this._IsIncludeOverlayInStreamsAndCaptures = value;
            }
        }
        /// <summary>
        /// This is the only reference-typed field; a null value is serialized through the schema's
        /// null branch. Every other field falls back to false when it is never set.
        /// </summary>
        public string ShowHideOverlayShortcutKey
        {
            get
            {
                return this._ShowHideOverlayShortcutKey;
            }
            set
            {
                this._ShowHideOverlayShortcutKey = value;
            }
        }
        public bool IsAllowGameSwitching
        {
            get
            {
                return this._IsAllowGameSwitching;
            }
            set
            {
                this._IsAllowGameSwitching = value;
            }
        }
        public bool IsShowPersonalisedLogo
        {
            get
            {
                return this._IsShowPersonalisedLogo;
            }
            set
            {
                this._IsShowPersonalisedLogo = value;
            }
        }
        public bool IsShowBRBScreen
        {
            get
            {
                return this._IsShowBRBScreen;
            }
            set
            {
                this._IsShowBRBScreen = value;
            }
        }
        /// <summary>
        /// Every position except 3 returns a boxed bool, and position 3 returns the string or null.
        /// Get(7) throws AvroRuntimeException with "Bad index 7 in Get()".
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.IsEnableGamecaster;
                case 1: return this.IsShowOverlayByDefault;
                case 2: return this.IsIncludeOverlayInStreamsAndCaptures;
                case 3: return this.ShowHideOverlayShortcutKey;
                case 4: return this.IsAllowGameSwitching;
                case 5: return this.IsShowPersonalisedLogo;
                case 6: return this.IsShowBRBScreen;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Every case except 3 unboxes to bool, so Put(0, null) throws NullReferenceException and
        /// Put(0, "true") throws InvalidCastException. Put(3, null) clears the shortcut key.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.IsEnableGamecaster = (bool)fieldValue; break;
                case 1: this.IsShowOverlayByDefault = (bool)fieldValue; break;
                case 2: this.IsIncludeOverlayInStreamsAndCaptures = (bool)fieldValue; break;
                case 3: this.ShowHideOverlayShortcutKey = (string)fieldValue; break;
                case 4: this.IsAllowGameSwitching = (bool)fieldValue; break;
                case 5: this.IsShowPersonalisedLogo = (bool)fieldValue; break;
                case 6: this.IsShowBRBScreen = (bool)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
