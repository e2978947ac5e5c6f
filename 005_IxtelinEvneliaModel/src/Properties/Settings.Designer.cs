namespace Ixtelin.Evnelia.Model.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0." +
        "0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("openh264-1.5.0-win32msvc.dll")]
        public string Openh264Name {
            get {
                return ((string)(this["Openh264Name"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("000")]
        public string Openh264Version {
            get {
                return ((string)(this["Openh264Version"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9cc79af2e6c9ee89b6da9df0d3848b4c")]
        public string Openh264MD5 {
            get {
                return ((string)(this["Openh264MD5"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://github.com/cisco/openh264/releases/download/v1.5.0/openh264-1.5.0-win32msv" +
            "c.dll.bz2")]
        public string Openh264DownUri {
            get {
                return ((string)(this["Openh264DownUri"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("BZ2")]
        public string Openh264DownloadType {
            get {
                return ((string)(this["Openh264DownloadType"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Openh264FilePath {
            get {
                return ((string)(this["Openh264FilePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("libx264-142.dll")]
        public string X264_32Name {
            get {
                return ((string)(this["X264_32Name"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("000")]
        public string X264_32Version {
            get {
                return ((string)(this["X264_32Version"]));
            }
            set {
                this["X264_32Version"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("93b364e1cf5d72b2982ff1a34b23da43")]
        public string X264_32MD5 {
            get {
                return ((string)(this["X264_32MD5"]));
            }
            set {
                this["X264_32MD5"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\\\192.168.9.254\\Work\\DevUser\\encrypt")]
        public string X264_32DownUri {
            get {
                return ((string)(this["X264_32DownUri"]));
            }
            set {
                this["X264_32DownUri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Encrypt")]
        public string X264_32DownloadType {
            get {
                return ((string)(this["X264_32DownloadType"]));
            }
            set {
                this["X264_32DownloadType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string X264_32FilePath {
            get {
                return ((string)(this["X264_32FilePath"]));
            }
            set {
                this["X264_32FilePath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("libx264-142.dll")]
        public string X264_64Name {
            get {
                return ((string)(this["X264_64Name"]));
            }
            set {
                this["X264_64Name"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("000")]
        public string X264_64Version {
            get {
                return ((string)(this["X264_64Version"]));
            }
            set {
                this["X264_64Version"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("391f48be92142694c5a85fa2b7e929e9")]
        public string X264_64MD5 {
            get {
                return ((string)(this["X264_64MD5"]));
            }
            set {
                this["X264_64MD5"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\\\192.168.9.254\\Work\\DevUser\\X64\\encrypt")]
        public string X264_64DownUri {
            get {
                return ((string)(this["X264_64DownUri"]));
            }
            set {
                this["X264_64DownUri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Encrypt")]
        public string X264_64DownloadType {
            get {
                return ((string)(this["X264_64DownloadType"]));
            }
            set {
                this["X264_64DownloadType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("x64")]
        public string X264_64FilePath {
            get {
                return ((string)(this["X264_64FilePath"]));
            }
            set {
                this["X264_64FilePath"] = value;
            }
        }
    }
}
