namespace System_Extension_Library.System.Reflection {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ReflectionResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ReflectionResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("System_Extension_Library.System.Reflection.ReflectionResources", typeof(ReflectionResources).Assembly);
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
        ///   Looks up a localized string similar to The element delimiter must be a single character..
        /// </summary>
        internal static string ERR_ReflectionEx_ElementDelimiterMustBeAChar {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_ElementDelimiterMustBeAChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value could not be converted to {0}..
        /// </summary>
        internal static string ERR_ReflectionEx_ConversionFailed {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_ConversionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path of a using element must be an existing assembly file..
        /// </summary>
        internal static string ERR_ReflectionEx_InvalidUsingPath {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_InvalidUsingPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The extension class does not exist..
        /// </summary>
        internal static string ERR_ReflectionEx_ExtensionClassNotExist {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_ExtensionClassNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The type does not exist..
        /// </summary>
        internal static string ERR_ReflectionEx_TypeNotExist {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_TypeNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The id of an object must be unique..
        /// </summary>
        internal static string ERR_ReflectionEx_IDNotUnique {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_IDNotUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The object description has a syntax error..
        /// </summary>
        internal static string ERR_ReflectionEx_SyntaxError {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_SyntaxError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the property is not specified..
        /// </summary>
        internal static string ERR_ReflectionEx_PropertyNameNotSpecified {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_PropertyNameNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The method {0} was not found in {1}..
        /// </summary>
        internal static string ERR_ReflectionEx_MethodNotFound {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_MethodNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value does not match the type..
        /// </summary>
        internal static string ERR_ReflectionEx_TypeNotMatch {
            get {
                return ResourceManager.GetString("ERR_ReflectionEx_TypeNotMatch", resourceCulture);
            }
        }
    }
}
