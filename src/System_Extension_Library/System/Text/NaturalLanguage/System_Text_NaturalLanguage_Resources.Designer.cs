namespace System_Extension_Library.System.Text.NaturalLanguage {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class System_Text_NaturalLanguage_Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal System_Text_NaturalLanguage_Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("System_Extension_Library.System.Text.NaturalLanguage.System_Text_NaturalLanguage_Resources", typeof(System_Text_NaturalLanguage_Resources).Assembly);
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
        ///   Looks up a localized string similar to The sentence is already in the library..
        /// </summary>
        internal static string ERR_SentenceLibrary_SentenceAlreadyExists {
            get {
                return ResourceManager.GetString("ERR_SentenceLibrary_SentenceAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sentence has an ID that does not belong to this library..
        /// </summary>
        internal static string ERR_SentenceLibrary_InvalidID {
            get {
                return ResourceManager.GetString("ERR_SentenceLibrary_InvalidID", resourceCulture);
            }
        }
    }
}
