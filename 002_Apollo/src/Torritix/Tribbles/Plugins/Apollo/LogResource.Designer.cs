namespace Torritix.Tribbles.Plugins.Apollo {
    /// <summary>
    ///   Provides string resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Torritix.Tribbles.Plugins.Apollo.LogResource", typeof(LogResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adres:{0}.
        /// </summary>
        internal static string ResAddresWithOneParam {
            get {
                return ResourceManager.GetString("ResAddresWithOneParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot get the Security Token of the current process. Win32 Error Code: {0}, Message: {1}.
        /// </summary>
        internal static string ResCannotGetSecurityTokenWithTwoParams {
            get {
                return ResourceManager.GetString("ResCannotGetSecurityTokenWithTwoParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot open process Id:{0}.  Win32 Error Code:{1}, Message:{2}.
        /// </summary>
        internal static string ResCannotOpenProcessIdWithTwoParams {
            get {
                return ResourceManager.GetString("ResCannotOpenProcessIdWithTwoParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error {1} while getting the processId {0}.
        /// </summary>
        internal static string ResErrorGettingProcessIdWithTwoParams {
            get {
                return ResourceManager.GetString("ResErrorGettingProcessIdWithTwoParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error getting token. Win32 Error Code: {0}, Message: {1}.
        /// </summary>
        internal static string ResErrorGettingTokenWithTwoParams {
            get {
                return ResourceManager.GetString("ResErrorGettingTokenWithTwoParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to get the identity of the desktop user.
        /// </summary>
        internal static string ResFailedGetIdentityOfDesktopUser {
            get {
                return ResourceManager.GetString("ResFailedGetIdentityOfDesktopUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to impersonate.
        /// </summary>
        internal static string ResFailedImpersonate {
            get {
                return ResourceManager.GetString("ResFailedImpersonate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to getting the Identity of the desktop user {0}.
        /// </summary>
        internal static string ResGettingIdentityDesktopUser {
            get {
                return ResourceManager.GetString("ResGettingIdentityDesktopUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Getting the Identity of the desktop user from the process Id{0}.
        /// </summary>
        internal static string ResGettingIdentityProcessIdWithOneParam {
            get {
                return ResourceManager.GetString("ResGettingIdentityProcessIdWithOneParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Getting the ProcessId from the process Id {0}.
        /// </summary>
        internal static string ResGettingProcessIdWithOneParam {
            get {
                return ResourceManager.GetString("ResGettingProcessIdWithOneParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to retrieved the Identity for impersonation.Identity.Name:{0}.
        /// </summary>
        internal static string ResRetirievedIdentityForImpersonationWithOneParam {
            get {
                return ResourceManager.GetString("ResRetirievedIdentityForImpersonationWithOneParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to returning the owner Process for path {0}.
        ///{1}.
        /// </summary>
        internal static string ResReturningProcessIdWithTwoParams {
            get {
                return ResourceManager.GetString("ResReturningProcessIdWithTwoParams", resourceCulture);
            }
        }
    }
}
