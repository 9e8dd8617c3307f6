namespace Torritix.Tribbles.Plugins.SystemInfo.Properties {
    
    
    // The application-scoped settings the plugin reads; the host exe's .config (applicationSettings) may override them.
    internal sealed partial class Settings {
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisableTelemetry {
            get {
                return ((bool)(this["DisableTelemetry"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ALIENWARE=ALIENWARE,XPS=XPS")]
        public string LOBRange {
            get {
                return ((string)(this["LOBRange"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Windows\\Setup\\State\\State.ini")]
        public string OOBEDoneFile {
            get {
                return ((string)(this["OOBEDoneFile"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ImageState=IMAGE_STATE_COMPLETE")]
        public string OOBECompleteFlag {
            get {
                return ((string)(this["OOBECompleteFlag"]));
            }
        }
    }
}
