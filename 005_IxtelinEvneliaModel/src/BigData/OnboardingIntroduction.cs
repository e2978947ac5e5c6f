/*
 * Wraps a single event, closing the onboarding introduction, as an Avro specific record with one
 * enum field. Its only position is 0, so Get and Put accept that index alone and throw
 * AvroRuntimeException for any other, for example "Bad index 1 in Put()".
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class OnboardingIntroduction : ISpecificRecord
    {
        /// <summary>
        /// The enum has just one symbol, Close, and no null branch, so each record written under
        /// this schema can only hold that action.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""OnboardingIntroduction"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""ActionType"",""doc"":""The action(Close)"",""type"":{""type"":""enum"",""name"":""OnboardingIntroductionActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Close""]}}]}");
        private OnboardingIntroductionActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return OnboardingIntroduction._SCHEMA;
            }
        }
        public OnboardingIntroductionActionTypes ActionType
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
                case 0: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.ActionType = (OnboardingIntroductionActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
