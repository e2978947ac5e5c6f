/*
 * Stores whether the GameCaster FPS overlay is shown, and the shortcut that toggles it, as a
 * two-field Avro specific record. Avro writes through Get and reads through Put by position, with
 * IsShowFPSOverlay at 0 and ShowHideFPSShortcutKey at 1, matching the schema order.
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class GameCasterFPSConfig : ISpecificRecord
    {
        /// <summary>
        /// Only the shortcut key is a union with null; the flag is a required boolean.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""GameCasterFPSConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""IsShowFPSOverlay"",""type"":""boolean""},{""name"":""ShowHideFPSShortcutKey"",""type"":[""string"",""null""]}]}");
        private bool _IsShowFPSOverlay;
        private string _ShowHideFPSShortcutKey;
        public virtual Schema Schema
        {
            get
            {
                return GameCasterFPSConfig._SCHEMA;
            }
        }
        public bool IsShowFPSOverlay
        {
            get
            {
                return this._IsShowFPSOverlay;
            }
            set
            {
                this._IsShowFPSOverlay = value;
            }
        }
        public string ShowHideFPSShortcutKey
        {
            get
            {
                return this._ShowHideFPSShortcutKey;
            }
            set
            {
                this._ShowHideFPSShortcutKey = value;
            }
        }
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.IsShowFPSOverlay;
                case 1: return this.ShowHideFPSShortcutKey;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Put(0, null) throws NullReferenceException when unboxing, while Put(1, null) clears the
        /// shortcut. Any index other than 0 or 1 throws AvroRuntimeException.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.IsShowFPSOverlay = (bool)fieldValue; break;
                case 1: this.ShowHideFPSShortcutKey = (string)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
