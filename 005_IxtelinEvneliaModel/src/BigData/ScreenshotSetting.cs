/*
 * Captures a snapshot of the screenshot capture settings as a six-field Avro specific record:
 * whether capture is on, the shortcut, the save directory, the file format, and whether this is
 * the initial reading or a user change. Avro's reader and writer go through Get and Put, which map
 * positions 0 to 5 onto the properties in schema order, and through Schema for the shared parsed
 * layout. Three fields are value types, so unlike the strings they cannot hold null.
 */
using System;
using Avro;
using Avro.Specific;

namespace Ixtelin.Evnelia.Model.BigData
{
    public class ScreenshotSetting : ISpecificRecord
    {
        /// <summary>
        /// EnableScreenshot is a bare boolean rather than a union, so it is always written as true
        /// or false; FileType is limited to BMP, JPEG and PNG, and ActionType to Changed and Init.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""ScreenshotSetting"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""EnableScreenshot"",""type"":""boolean""},{""name"":""Shortcut"",""doc"":""The shortcut use to capture screenshot"",""type"":[""string"",""null""]},{""name"":""SaveDirectory"",""doc"":""The directory to save screenshots"",""type"":[""string"",""null""]},{""name"":""FileType"",""doc"":""The screenshot file type"",""type"":{""type"":""enum"",""name"":""ScreenshotFileTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""BMP"",""JPEG"",""PNG""]}},{""name"":""ActionType"",""doc"":""Changed indicates user has changed screenshot capturing setting, Init indicates this is the first time get this data"",""type"":{""type"":""enum"",""name"":""ScreenshotSettingActionTypes"",""namespace"":""Ixtelin.Evnelia.Model.BigData"",""symbols"":[""Changed"",""Init""]}}]}");
        private string _Timestamp;
        /// <summary>
        /// Defaults to false until set, so a record written without assigning it reports capture as
        /// disabled.
        /// </summary>
        private bool _EnableScreenshot;
        private string _Shortcut;
        private string _SaveDirectory;
        private ScreenshotFileTypes _FileType;
        private ScreenshotSettingActionTypes _ActionType;
        public virtual Schema Schema
        {
            get
            {
                return ScreenshotSetting._SCHEMA;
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
        public bool EnableScreenshot
        {
            get
            {
                return this._EnableScreenshot;
            }
            set
            {
                this._EnableScreenshot = value;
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
        public ScreenshotFileTypes FileType
        {
            get
            {
                return this._FileType;
            }
            set
            {
                this._FileType = value;
            }
        }
        public ScreenshotSettingActionTypes ActionType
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
        /// Returns value types boxed; for example Get(1) yields a boxed bool and Get(4) a boxed
        /// ScreenshotFileTypes, while Get(6) throws AvroRuntimeException.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.EnableScreenshot;
                case 2: return this.Shortcut;
                case 3: return this.SaveDirectory;
                case 4: return this.FileType;
                case 5: return this.ActionType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Each case unboxes to the exact property type, so position 1 needs a boxed bool and
        /// positions 4 and 5 their own enum types. A null at any of those three throws, while null
        /// is accepted for the string positions 0, 2 and 3.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (global::System.String)fieldValue; break;
                case 1: this.EnableScreenshot = (global::System.Boolean)fieldValue; break;
                case 2: this.Shortcut = (global::System.String)fieldValue; break;
                case 3: this.SaveDirectory = (global::System.String)fieldValue; break;
                case 4: this.FileType = (ScreenshotFileTypes)fieldValue; break;
                case 5: this.ActionType = (ScreenshotSettingActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
