/*
 * Logs one act of sharing a screenshot or video as an Avro specific record: when it happened, for
 * which game, what kind of content, and to which social network. Get and Put connect Avro's
 * position-based access to the four properties, using positions 0 to 3 in the order the schema
 * lists the fields.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class Sharing : ISpecificRecord
    {
        /// <summary>
        /// Two independent enums fix the choices: ContentType is Screenshot or Video, and
        /// SocialNetwork is one of three listed networks. Neither has a null branch, so every
        /// record written under this schema carries both, while Timestamp and GameName may be null.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""Sharing"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when the screenshots/videos are shared"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""The game of video or screenshot"",""type"":[""string"",""null""]},{""name"":""ContentType"",""doc"":""Screenshot indicates user share content is screenshot, Video means user share content is video"",""type"":{""type"":""enum"",""name"":""SharingContentTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Screenshot"",""Video""]}},{""name"":""SocialNetwork"",""doc"":""Sharing social network"",""type"":{""type"":""enum"",""name"":""SharingSocialNetworks"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Facebook"",""YouTube"",""Twitter""]}}]}");
        private string _Timestamp;
        private string _GameName;
        /// <summary>
        /// The two enum fields hold their default values until assigned; nothing in this class
        /// checks that a caller set them before the record is written.
        /// </summary>
        private SharingContentTypes _ContentType;
        private SharingSocialNetworks _SocialNetwork;
        public virtual Schema Schema
        {
            get
            {
                return Sharing._SCHEMA;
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
        public SharingContentTypes ContentType
        {
            get
            {
                return this._ContentType;
            }
            set
            {
                this._ContentType = value;
            }
        }
        public SharingSocialNetworks SocialNetwork
        {
            get
            {
                return this._SocialNetwork;
            }
            set
            {
                this._SocialNetwork = value;
            }
        }
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.GameName;
                case 2: return this.ContentType;
                case 3: return this.SocialNetwork;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Positions 2 and 3 cast to two different enum types, so the case order must match the
        /// schema for each value to land in the right property; a null at either throws.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (global::System.String)fieldValue; break;
                case 1: this.GameName = (global::System.String)fieldValue; break;
                case 2: this.ContentType = (SharingContentTypes)fieldValue; break;
                case 3: this.SocialNetwork = (SharingSocialNetworks)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
