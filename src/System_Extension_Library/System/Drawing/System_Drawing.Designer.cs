namespace System_Extension_Library.System.Drawing {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class System_Drawing {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal System_Drawing() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("System_Extension_Library.System.Drawing.System_Drawing", typeof(System_Drawing).Assembly);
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
        ///   Looks up a localized string similar to The horizontal position is out of the bitmap..
        /// </summary>
        internal static string BitmapScanner_HorizontalPositionOutOfRange_EX {
            get {
                return ResourceManager.GetString("BitmapScanner_HorizontalPositionOutOfRange_EX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The vertical position is out of the bitmap..
        /// </summary>
        internal static string BitmapScanner_VerticalPositionOutOfRange_EX {
            get {
                return ResourceManager.GetString("BitmapScanner_VerticalPositionOutOfRange_EX", resourceCulture);
            }
        }
    }
}
