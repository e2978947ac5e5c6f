/*
 * Records the GameCaster screenshot and video capture settings as an Avro specific record. These
 * cover shortcut keys, save location, picture type, capture mode, the automatic-capture flag,
 * frame rate, resolution, quality and codec. The Avro library walks the fields by position,
 * through Get when writing and through Put when reading, so both switches must keep the ten
 * indices in the schema's order. The properties are plain stores with no range or format checks,
 * so values such as VideoFPS or VideoResolution are kept exactly as given.
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class GameCasterCaptureConfig : ISpecificRecord
    {
        /// <summary>
        /// The order is ScreenshotShortcutKey 0, StartStopVideoRecordingShortcutKey 1, SaveLocation
        /// 2, ScreenshotPictureType 3, ScreenshotCaptureMode 4, IsAutomaticVideoCaptureSetting 5,
        /// VideoFPS 6, VideoResolution 7, VideoQuality 8 and VideoCodec 9. The six string fields
        /// are unions with null, and the enum, boolean and int fields are required.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""GameCasterCaptureConfig"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""ScreenshotShortcutKey"",""type"":[""string"",""null""]},{""name"":""StartStopVideoRecordingShortcutKey"",""type"":[""string"",""null""]},{""name"":""SaveLocation"",""type"":[""string"",""null""]},{""name"":""ScreenshotPictureType"",""type"":[""string"",""null""]},{""name"":""ScreenshotCaptureMode"",""type"":{""type"":""enum"",""name"":""ScreenshotCaptureModes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""FullScreen"",""Windowed""]}},{""name"":""IsAutomaticVideoCaptureSetting"",""type"":""boolean""},{""name"":""VideoFPS"",""type"":""int""},{""name"":""VideoResolution"",""type"":[""string"",""null""]},{""name"":""VideoQuality"",""type"":{""type"":""enum"",""name"":""VideoQualities"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Standard"",""High"",""VeryHigh"",""UltraHigh""]}},{""name"":""VideoCodec"",""type"":[""string"",""null""]}]}");
        private string _ScreenshotShortcutKey;
        private string _StartStopVideoRecordingShortcutKey;
        private string _SaveLocation;
        private string _ScreenshotPictureType;
        private ScreenshotCaptureModes _ScreenshotCaptureMode;
        private bool _IsAutomaticVideoCaptureSetting;
        /// <summary>
        /// Maps to the Avro 32-bit int type, so it accepts any C# int, including zero and negative
        /// values. Nothing in this class limits it to a range.
        /// </summary>
        private int _VideoFPS;
        /// <summary>
        /// Kept as free text, so this class derives no width or height from it.
        /// </summary>
        private string _VideoResolution;
        private VideoQualities _VideoQuality;
        private string _VideoCodec;
        /// <summary>
        /// Returns the static schema object that all instances share.
        /// </summary>
        public virtual Schema Schema
        {
            get
            {
                return GameCasterCaptureConfig._SCHEMA;
            }
        }
        public string ScreenshotShortcutKey
        {
            get
            {
                return this._ScreenshotShortcutKey;
            }
            set
            {
                this._ScreenshotShortcutKey = value;
            }
        }
        public string StartStopVideoRecordingShortcutKey
        {
            get
            {
                return this._StartStopVideoRecordingShortcutKey;
            }
            set
            {
                this._StartStopVideoRecordingShortcutKey = value;
            }
        }
        public string SaveLocation
        {
            get
            {
                return this._SaveLocation;
            }
            set
            {
                this._SaveLocation = value;
            }
        }
        public string ScreenshotPictureType
        {
            get
            {
                return this._ScreenshotPictureType;
            }
            set
            {
                this._ScreenshotPictureType = value;
            }
        }
        public ScreenshotCaptureModes ScreenshotCaptureMode
        {
            get
            {
                return this._ScreenshotCaptureMode;
            }
            set
            {
                this._ScreenshotCaptureMode = value;
            }
        }
        public bool IsAutomaticVideoCaptureSetting
        {
            get
            {
                return this._IsAutomaticVideoCaptureSetting;
            }
            set
            {
                this._IsAutomaticVideoCaptureSetting = value;
            }
        }
        public int VideoFPS
        {
            get
            {
                return this._VideoFPS;
            }
            set
            {
                this._VideoFPS = value;
            }
        }
        public string VideoResolution
        {
            get
            {
                return this._VideoResolution;
            }
            set
            {
                this._VideoResolution = value;
            }
        }
        public VideoQualities VideoQuality
        {
            get
            {
                return this._VideoQuality;
            }
            set
            {
                this._VideoQuality = value;
            }
        }
        public string VideoCodec
        {
            get
            {
                return this._VideoCodec;
            }
            set
            {
                this._VideoCodec = value;
            }
        }
        /// <summary>
        /// Positions 4 and 8 return boxed enum values, 5 a boxed bool and 6 a boxed int, and the
        /// rest return strings or null. Any index outside 0 to 9 throws AvroRuntimeException with
        /// the index in its message.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.ScreenshotShortcutKey;
                case 1: return this.StartStopVideoRecordingShortcutKey;
                case 2: return this.SaveLocation;
                case 3: return this.ScreenshotPictureType;
                case 4: return this.ScreenshotCaptureMode;
                case 5: return this.IsAutomaticVideoCaptureSetting;
                case 6: return this.VideoFPS;
                case 7: return this.VideoResolution;
                case 8: return this.VideoQuality;
                case 9: return this.VideoCodec;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Position 6 needs exactly a boxed int. Put(6, 60) sets VideoFPS to 60, but Put(6, 60L)
        /// throws InvalidCastException because a boxed long cannot unbox to int, and Put(6, null)
        /// throws NullReferenceException.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.ScreenshotShortcutKey = (string)fieldValue; break;
                case 1: this.StartStopVideoRecordingShortcutKey = (string)fieldValue; break;
                case 2: this.SaveLocation = (string)fieldValue; break;
                case 3: this.ScreenshotPictureType = (string)fieldValue; break;
                case 4: this.ScreenshotCaptureMode = (ScreenshotCaptureModes)fieldValue; break;
                case 5: this.IsAutomaticVideoCaptureSetting = (bool)fieldValue; break;
                case 6: this.VideoFPS = (int)fieldValue; break;
                case 7: this.VideoResolution = (string)fieldValue; break;
                case 8: this.VideoQuality = (VideoQualities)fieldValue; break;
                case 9: this.VideoCodec = (string)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
