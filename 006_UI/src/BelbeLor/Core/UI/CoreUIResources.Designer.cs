namespace BelbeLor.Core.UI {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CoreUIResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CoreUIResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelbeLor.Core.UI.CoreUIResources", typeof(CoreUIResources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application Error.
        /// </summary>
        public static string ApplicationErrorTitle {
            get {
                return ResourceManager.GetString("ApplicationErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Biometric sign-in could not be completed. Please sign in another way..
        /// </summary>
        public static string BiometricLoginError {
            get {
                return ResourceManager.GetString("BiometricLoginError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Photo.
        /// </summary>
        public static string GetPhotoDefaultTitle {
            get {
                return ResourceManager.GetString("GetPhotoDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Video.
        /// </summary>
        public static string GetVideoDefaultTitle {
            get {
                return ResourceManager.GetString("GetVideoDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record New Video.
        /// </summary>
        public static string RecordNewVideo {
            get {
                return ResourceManager.GetString("RecordNewVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data could not be saved. Please try again..
        /// </summary>
        public static string SaveDataError {
            get {
                return ResourceManager.GetString("SaveDataError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Existing Photo.
        /// </summary>
        public static string SelectExistingPhoto {
            get {
                return ResourceManager.GetString("SelectExistingPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Existing Video.
        /// </summary>
        public static string SelectExistingVideo {
            get {
                return ResourceManager.GetString("SelectExistingVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Take New Photo.
        /// </summary>
        public static string TakeNewPhoto {
            get {
                return ResourceManager.GetString("TakeNewPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unexpected error occurred. Please try again..
        /// </summary>
        public static string UnexpctedErrorMessage {
            get {
                return ResourceManager.GetString("UnexpctedErrorMessage", resourceCulture);
            }
        }
    }
}
