namespace Ixtelin.Evnelia.Services.Properties {
    
    
    /// <summary>
    /// The sweepstake host: the defaults are the addresses SweepstakeService named; the program's config (or a test)
    /// may point them elsewhere.
    /// </summary>
    public sealed partial class Settings {
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.sweepstake-host.example/game-booster-sweepstake/")]
        public string SweepstakeEnrollBaseUrl {
            get {
                return ((string)(this["SweepstakeEnrollBaseUrl"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.sweepstake-host.example/")]
        public string SweepstakeStateBaseUrl {
            get {
                return ((string)(this["SweepstakeStateBaseUrl"]));
            }
        }
    }
}
