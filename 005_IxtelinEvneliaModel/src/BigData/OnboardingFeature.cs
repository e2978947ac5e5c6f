/*
 * Records one onboarding feature event as a two-field Avro specific record: the feature's name and
 * whether it was opened, gone through or skipped. Avro serializers read and fill it through Get
 * and Put, whose positions 0 and 1 follow the field order in the schema string.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class OnboardingFeature : ISpecificRecord
    {
        /// <summary>
        /// FeatureName may be null because its type is a union with null; ActionType is a
        /// non-nullable enum limited to the symbols Open, GoThrough and Skip.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""OnboardingFeature"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""FeatureName"",""doc"":""The feature name"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""The action(Open,GoThrough,Skip)"",""type"":{""type"":""enum"",""name"":""OnboardingFeatureActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Open"",""GoThrough"",""Skip""]}}]}");
        private string _FeatureName;
        private OnboardingFeatureActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return OnboardingFeature._SCHEMA;
            }
        }
        public string FeatureName
        {
            get
            {
                return this._FeatureName;
            }
            set
            {
                this._FeatureName = value;
            }
        }
        public OnboardingFeatureActionTypes ActionType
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
                case 0: return this.FeatureName;
                case 1: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Position 0 takes a string or null; position 1 must be a boxed
        /// OnboardingFeatureActionTypes, so a null there throws instead of being stored.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.FeatureName = (global::System.String)fieldValue; break;
                case 1: this.ActionType = (OnboardingFeatureActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
