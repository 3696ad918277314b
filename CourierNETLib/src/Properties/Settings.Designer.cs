namespace CourierNETLib.Properties {
    
    
    /// <summary>
    /// User settings of the library: the web proxy account the FSS, ELN, OKVED and EGRN clients
    /// use (the password is kept encoded as DBLoginForm encodes it).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WebProxyLogin {
            get {
                return ((string)(this["WebProxyLogin"]));
            }
            set {
                this["WebProxyLogin"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WebProxyPwd {
            get {
                return ((string)(this["WebProxyPwd"]));
            }
            set {
                this["WebProxyPwd"] = value;
            }
        }
    }
}
