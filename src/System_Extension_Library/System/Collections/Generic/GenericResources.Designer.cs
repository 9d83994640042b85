namespace System_Extension_Library.System.Collections.Generic {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class GenericResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal GenericResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("System_Extension_Library.System.Collections.Generic.GenericResources", typeof(GenericResources).Assembly);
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
        ///   Looks up a localized string similar to The node is not a child of this node..
        /// </summary>
        internal static string ERR_Tree_NotParent {
            get {
                return ResourceManager.GetString("ERR_Tree_NotParent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A node already exists at the path {0}..
        /// </summary>
        internal static string ERR_TreeEx_PathConflict {
            get {
                return ResourceManager.GetString("ERR_TreeEx_PathConflict", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The key {0} was not found..
        /// </summary>
        internal static string ERR_Common_KeyNotFound {
            get {
                return ResourceManager.GetString("ERR_Common_KeyNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An element with the key {0} already exists..
        /// </summary>
        internal static string ERR_Common_KeyConflict {
            get {
                return ResourceManager.GetString("ERR_Common_KeyConflict", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The index {1} is out of the {0} items held..
        /// </summary>
        internal static string ERR_ArrayDictionary_IndexOutOfBoundary {
            get {
                return ResourceManager.GetString("ERR_ArrayDictionary_IndexOutOfBoundary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The dictionary holds at most {0} items..
        /// </summary>
        internal static string ERR_ArrayDictionary_ExceedsCapacity {
            get {
                return ResourceManager.GetString("ERR_ArrayDictionary_ExceedsCapacity", resourceCulture);
            }
        }
    }
}
