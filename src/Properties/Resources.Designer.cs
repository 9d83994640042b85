namespace System.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("System_Extension_Library.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to The status cannot be set to {0} while it is {1}..
        /// </summary>
        internal static string Err_System_Threading_Model_InvalidOperation_StatusConfliction {
            get {
                return ResourceManager.GetString("Err_System_Threading_Model_InvalidOperation_StatusConfliction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The worker finished more products than it took..
        /// </summary>
        internal static string Err_System_Threading_Model_WorkerException_Unexpected {
            get {
                return ResourceManager.GetString("Err_System_Threading_Model_WorkerException_Unexpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The concurrency must be at least 1..
        /// </summary>
        internal static string Err_System_Threading_Model_WorkerException_InvalidConcurrency {
            get {
                return ResourceManager.GetString("Err_System_Threading_Model_WorkerException_InvalidConcurrency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The worker selection returned no index..
        /// </summary>
        internal static string Err_System_Threading_Model_WorkerException_SelectionReturnsBlankIndexArray {
            get {
                return ResourceManager.GetString("Err_System_Threading_Model_WorkerException_SelectionReturnsBlankIndexArray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The report is a failure: it has no length, time or reliability..
        /// </summary>
        internal static string ERR_ProxyPool_ItemReportedEventArgs_Fail {
            get {
                return ResourceManager.GetString("ERR_ProxyPool_ItemReportedEventArgs_Fail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only a completed download can be reported..
        /// </summary>
        internal static string ERR_ProxyPool_DownloadItemNotAcceptable {
            get {
                return ResourceManager.GetString("ERR_ProxyPool_DownloadItemNotAcceptable", resourceCulture);
            }
        }
    }
}
