/*
 * Records one action on the system optimizing configuration, such as an import, an export, an
 * optimization run or a revert to a default, as an Avro specific record holding a timestamp and
 * the action. Avro's position-based Get and Put route index 0 to Timestamp and index 1 to
 * ActionType, matching the schema's field order.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class Tweaks : ISpecificRecord
    {
        /// <summary>
        /// Exactly six symbols are allowed for ActionType, from Import through the two revert
        /// actions. Avro encodes an enum by its position in this list, so reordering the symbols
        /// would change what already stored records mean.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""Tweaks"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""Import indicates user has import optimizing config, Export indicates user has export optimizing config, CustomOptimized indicates that user has start optimizing, Customized indicates that user has customized config, RevertToWindowsDefault inidcates user has reverted optimizing config to windows default config, RevertToIxtelinDefault indicates user has reverted optimizing config to IxtelinCortex default config"",""type"":{""type"":""enum"",""name"":""TweaksActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Import"",""Export"",""CustomOptimized"",""RecommendedOptimized"",""RevertToWindowsDefault"",""RevertToIxtelinDefault""]}}]}");
        private string _Timestamp;
        private TweaksActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return Tweaks._SCHEMA;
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
        public TweaksActionTypes ActionType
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
        /// Position 1 expects a boxed TweaksActionTypes; a null there throws, while a null at
        /// position 0 is stored.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (global::System.String)fieldValue; break;
                case 1: this.ActionType = (TweaksActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
