/*
 * Holds seven user-scoped string settings, each read and written through the
 * ApplicationSettingsBase indexer under a key equal to its property name. When nothing is stored
 * for a key, the DefaultSettingValue attribute on that property supplies the value. Callers reach
 * every setting through the single Default instance.
 */
namespace Ixtelin.CloudDrive.Properties {
    
    
    /// <summary>
    /// The hosts each cloud drive client calls; the defaults are the services' own hosts, the program's
    /// config (or a test) may point them elsewhere.
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that indexer reads and writes from several threads
        /// are serialized; the wrapper is built once, when the class is first touched.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Returns the same shared instance on every call, so a value set here is seen by every
        /// later reader in the process.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User scope lets a setter change the value per user; the change lasts beyond the process
        /// only if Save on the base class is called.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.dropbox.com")]
        public string DropboxApiBaseUrl {
            get {
                // The key must match the property name exactly, because the indexer looks up the
                // setting by that name and throws SettingsPropertyNotFoundException for an unknown
                // key.
                return ((string)(this["DropboxApiBaseUrl"]));
            }
            set {
                // Writing through the indexer raises the base class's SettingChanging event before
                // the value is stored, so a handler there can cancel the change.
                this["DropboxApiBaseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api-content.dropbox.com")]
        public string DropboxApiContentBaseUrl {
            get {
                return ((string)(this["DropboxApiContentBaseUrl"]));
            }
            set {
                this["DropboxApiContentBaseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.dropbox.com")]
        public string DropboxWebBaseUrl {
            get {
                return ((string)(this["DropboxWebBaseUrl"]));
            }
            set {
                this["DropboxWebBaseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.googleapis.com")]
        public string GoogleDriveApiBaseUrl {
            get {
                return ((string)(this["GoogleDriveApiBaseUrl"]));
            }
            set {
                this["GoogleDriveApiBaseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://accounts.google.com")]
        public string GoogleAccountsBaseUrl {
            get {
                return ((string)(this["GoogleAccountsBaseUrl"]));
            }
            set {
                this["GoogleAccountsBaseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.onedrive.com/v1.0")]
        public string OneDriveApiBaseUrl {
            get {
                return ((string)(this["OneDriveApiBaseUrl"]));
            }
            set {
                this["OneDriveApiBaseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://login.live.com")]
        public string OneDriveLoginBaseUrl {
            get {
                return ((string)(this["OneDriveLoginBaseUrl"]));
            }
            set {
                this["OneDriveLoginBaseUrl"] = value;
            }
        }
    }
}
