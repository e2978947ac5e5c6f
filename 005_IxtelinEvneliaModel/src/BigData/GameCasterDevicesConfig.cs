/*
 * Describes the GameCaster webcam, microphone and speaker settings as an Avro specific record. It
 * holds three enable flags, device names, a chroma key value, a background mode and two microphone
 * shortcut keys. Serialization calls Get and deserialization calls Put with positions taken from
 * the schema parsed into _SCHEMA, so the ten switch cases in each method must match the schema's
 * field order. The properties store values without checking them against each other.
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class GameCasterDevicesConfig : ISpecificRecord
    {
        /// <summary>
        /// The order is IsEnableWebcam 0, IsEnableMicrophoneSound 1, IsEnableSpeakerAudio 2,
        /// WebcamSource 3, WebcamChromaKey 4, WebcamBackgroundMode 5, AudioDeviceName 6,
        /// MicophoneDeviceName 7, MuteUnmuteMicrophoneShortcutKey 8 and PushToTalkShortcutKey 9.
        /// All six strings are unions with null, and the three booleans and the enum are required.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""GameCasterDevicesConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""IsEnableWebcam"",""type"":""boolean""},{""name"":""IsEnableMicrophoneSound"",""type"":""boolean""},{""name"":""IsEnableSpeakerAudio"",""type"":""boolean""},{""name"":""WebcamSource"",""type"":[""string"",""null""]},{""name"":""WebcamChromaKey"",""type"":[""string"",""null""]},{""name"":""WebcamBackgroundMode"",""type"":{""type"":""enum"",""name"":""WebcamBackgroundModes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Original"",""IntelRealSenseDynamicBackgroundRemoval"",""ChromaKey""]}},{""name"":""AudioDeviceName"",""type"":[""string"",""null""]},{""name"":""MicophoneDeviceName"",""type"":[""string"",""null""]},{""name"":""MuteUnmuteMicrophoneShortcutKey"",""type"":[""string"",""null""]},{""name"":""PushToTalkShortcutKey"",""type"":[""string"",""null""]}]}");
        private bool _IsEnableWebcam;
        private bool _IsEnableMicrophoneSound;
        private bool _IsEnableSpeakerAudio;
        private string _WebcamSource;
        private string _WebcamChromaKey;
        /// <summary>
        /// This is a required enum, so a value is always written. Avro encodes an enum as its
        /// symbol's index in the schema, so reordering the three schema symbols changes what stored
        /// data means.
        /// </summary>
        private WebcamBackgroundModes _WebcamBackgroundMode;
        private string _AudioDeviceName;
        private string _MicophoneDeviceName;
        private string _MuteUnmuteMicrophoneShortcutKey;
        private string _PushToTalkShortcutKey;
        /// <summary>
        /// Returns the static schema that every instance shares.
        /// </summary>
        public virtual Schema Schema
        {
            get
            {
                return GameCasterDevicesConfig._SCHEMA;
            }
        }
        public bool IsEnableWebcam
        {
            get
            {
                return this._IsEnableWebcam;
            }
            set
            {
                this._IsEnableWebcam = value;
            }
        }
        public bool IsEnableMicrophoneSound
        {
            get
            {
                return this._IsEnableMicrophoneSound;
            }
            set
            {
                this._IsEnableMicrophoneSound = value;
            }
        }
        public bool IsEnableSpeakerAudio
        {
            get
            {
                return this._IsEnableSpeakerAudio;
            }
            set
            {
                this._IsEnableSpeakerAudio = value;
            }
        }
        public string WebcamSource
        {
            get
            {
                return this._WebcamSource;
            }
            set
            {
                this._WebcamSource = value;
            }
        }
        /// <summary>
        /// Stored as a free string and never checked against WebcamBackgroundMode, so it may be set
        /// or null in any mode.
        /// </summary>
        public string WebcamChromaKey
        {
            get
            {
                return this._WebcamChromaKey;
            }
            set
            {
                this._WebcamChromaKey = value;
            }
        }
        public WebcamBackgroundModes WebcamBackgroundMode
        {
            get
            {
                return this._WebcamBackgroundMode;
            }
            set
            {
                this._WebcamBackgroundMode = value;
            }
        }
        public string AudioDeviceName
        {
            get
            {
                return this._AudioDeviceName;
            }
            set
            {
                this._AudioDeviceName = value;
            }
        }
        public string MicophoneDeviceName
        {
            get
            {
                return this._MicophoneDeviceName;
            }
            set
            {
                this._MicophoneDeviceName = value;
            }
        }
        public string MuteUnmuteMicrophoneShortcutKey
        {
            get
            {
                return this._MuteUnmuteMicrophoneShortcutKey;
            }
            set
            {
                this._MuteUnmuteMicrophoneShortcutKey = value;
            }
        }
        public string PushToTalkShortcutKey
        {
            get
            {
                return this._PushToTalkShortcutKey;
            }
            set
            {
                this._PushToTalkShortcutKey = value;
            }
        }
        /// <summary>
        /// Positions 0 to 2 return boxed bools and 5 returns the boxed enum, and the rest return
        /// strings or null. Get(10) throws AvroRuntimeException with "Bad index 10 in Get()".
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.IsEnableWebcam;
                case 1: return this.IsEnableMicrophoneSound;
                case 2: return this.IsEnableSpeakerAudio;
                case 3: return this.WebcamSource;
                case 4: return this.WebcamChromaKey;
                case 5: return this.WebcamBackgroundMode;
                case 6: return this.AudioDeviceName;
                case 7: return this.MicophoneDeviceName;
                case 8: return this.MuteUnmuteMicrophoneShortcutKey;
                case 9: return this.PushToTalkShortcutKey;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// String positions 3, 4 and 6 to 9 take null or a string. Positions 0 to 2 and 5 unbox, so
        /// Put(2, null) throws NullReferenceException. Put(5, "ChromaKey") throws
        /// InvalidCastException rather than parsing the symbol name.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.IsEnableWebcam = (bool)fieldValue; break;
                case 1: this.IsEnableMicrophoneSound = (bool)fieldValue; break;
                case 2: this.IsEnableSpeakerAudio = (bool)fieldValue; break;
                case 3: this.WebcamSource = (string)fieldValue; break;
                case 4: this.WebcamChromaKey = (string)fieldValue; break;
                case 5: this.WebcamBackgroundMode = (WebcamBackgroundModes)fieldValue; break;
                case 6: this.AudioDeviceName = (string)fieldValue; break;
                case 7: this.MicophoneDeviceName = (string)fieldValue; break;
                case 8: this.MuteUnmuteMicrophoneShortcutKey = (string)fieldValue; break;
                case 9: this.PushToTalkShortcutKey = (string)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
