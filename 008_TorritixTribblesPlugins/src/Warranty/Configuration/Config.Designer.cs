namespace Torritix.Tribbles.Plugins.Warranty.Configuration {
    
    
    // The plugin's resources (Config.resx). EncryptionKey and EncryptionIV decrypt the hidden settings; they have no value
    // in this build.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Config {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Torritix.Tribbles.Plugins.Warranty.Configuration.Config", typeof(Config).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string EncryptionIV {
            get {
                return ResourceManager.GetString("EncryptionIV");
            }
        }
        
        internal static string EncryptionKey {
            get {
                return ResourceManager.GetString("EncryptionKey");
            }
        }
    }
}
