namespace System_Extension_Library.System {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class GeneralResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal GeneralResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("System_Extension_Library.System.GeneralResources", typeof(GeneralResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The network is not available..
        /// </summary>
        internal static string ERR_NetworkNotAvailable {
            get {
                return ResourceManager.GetString("ERR_NetworkNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The input arrays must have the same length..
        /// </summary>
        internal static string ArrayOperations_InvalidInputArrayLength {
            get {
                return ResourceManager.GetString("ArrayOperations_InvalidInputArrayLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value must be positive..
        /// </summary>
        internal static string General_PositiveValue {
            get {
                return ResourceManager.GetString("General_PositiveValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The minimum must not be greater than the maximum, and the range must hold enough values..
        /// </summary>
        internal static string General_InvalidMinMax {
            get {
                return ResourceManager.GetString("General_InvalidMinMax", resourceCulture);
            }
        }
    }
}
