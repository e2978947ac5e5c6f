/*
 * Holds a snapshot of the video capture settings as an eight-field Avro specific record: whether
 * capture is on, the shortcut, save directory, aspect ratio, quality and audio device, and whether
 * the reading is initial or follows a user change. Avro's reader and writer use Schema for the
 * layout and Get and Put for values, indexed 0 to 7 in the order the schema declares the fields.
 * Only EnableVideoCapture and ActionType are value types; the other six are strings that may be
 * null.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class VideoSetting : ISpecificRecord
    {
        /// <summary>
        /// AspectRatio, Quality and AudioDevice are plain strings rather than enums, so any text
        /// passes through unvalidated; EnableVideoCapture is a bare boolean, and ActionType allows
        /// only Changed or Init.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""VideoSetting"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""EnableVideoCapture"",""type"":""boolean""},{""name"":""Shortcut"",""doc"":""The shortcut use to capture video"",""type"":[""string"",""null""]},{""name"":""SaveDirectory"",""doc"":""The directory to save videos"",""type"":[""string"",""null""]},{""name"":""AspectRatio"",""doc"":""The aspect ratio of video capturing"",""type"":[""string"",""null""]},{""name"":""Quality"",""doc"":""The quality of video caturing"",""type"":[""string"",""null""]},{""name"":""AudioDevice"",""doc"":""The audio device use to capture video"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""Changed indicates user has changed video capturing setting, Init indicates this is the first time get this data"",""type"":{""type"":""enum"",""name"":""VideoSettingActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Changed"",""Init""]}}]}");
        private string _Timestamp;
        /// <summary>
        /// Starts as false, so a record written without setting it reports video capture as off.
        /// </summary>
        private bool _EnableVideoCapture;
        private string _Shortcut;
        private string _SaveDirectory;
        private string _AspectRatio;
        private string _Quality;
        private string _AudioDevice;
        private VideoSettingActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return VideoSetting._SCHEMA;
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
        public bool EnableVideoCapture
        {
            get
            {
                return this._EnableVideoCapture;
            }
            set
            {
                this._EnableVideoCapture = value;
            }
        }
        public string Shortcut
        {
            get
            {
                return this._Shortcut;
            }
            set
            {
                this._Shortcut = value;
            }
        }
        public string SaveDirectory
        {
            get
            {
                return this._SaveDirectory;
            }
            set
            {
                this._SaveDirectory = value;
            }
        }
        public string AspectRatio
        {
            get
            {
                return this._AspectRatio;
            }
            set
            {
                this._AspectRatio = value;
            }
        }
        public string Quality
        {
            get
            {
                return this._Quality;
            }
            set
            {
                this._Quality = value;
            }
        }
        public string AudioDevice
        {
            get
            {
                return this._AudioDevice;
            }
            set
            {
                this._AudioDevice = value;
            }
        }
        public VideoSettingActionTypes ActionType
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
        /// Returns whatever the setter last stored, boxing the bool and the enum; for example
        /// Get(4) returns AspectRatio, and Get(8) throws AvroRuntimeException with "Bad index 8 in
        /// Get()".
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.EnableVideoCapture;
                case 2: return this.Shortcut;
                case 3: return this.SaveDirectory;
                case 4: return this.AspectRatio;
                case 5: return this.Quality;
                case 6: return this.AudioDevice;
                case 7: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// The casts check each value's type: positions 0 and 2 to 6 accept strings or null,
        /// position 1 must be a boxed bool, and position 7 a boxed VideoSettingActionTypes. A null
        /// at either of those two throws before the field changes. Keeping these eight cases
        /// aligned with the schema order is what lets a decoded record land in the right
        /// properties.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (global::System.String)fieldValue; break;
                case 1: this.EnableVideoCapture = (global::System.Boolean)fieldValue; break;
                case 2: this.Shortcut = (global::System.String)fieldValue; break;
                case 3: this.SaveDirectory = (global::System.String)fieldValue; break;
                case 4: this.AspectRatio = (global::System.String)fieldValue; break;
                case 5: this.Quality = (global::System.String)fieldValue; break;
                case 6: this.AudioDevice = (global::System.String)fieldValue; break;
                case 7: this.ActionType = (VideoSettingActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
