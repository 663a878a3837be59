namespace UiPath.TestManager.Provisioner.IdentityServer.Api.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal strings() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.TestManager.Provisioner.IdentityServer.Api.LocalizationResources.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Looks up a localized string similar to Error messages:.
        /// </summary>
        public static string ErrorMessages => ResourceManager.GetString("ErrorMessages", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to The request to the identity server failed..
        /// </summary>
        public static string GenericHttpError => ResourceManager.GetString("GenericHttpError", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to The identity server answered with status {0}..
        /// </summary>
        public static string HttpError => ResourceManager.GetString("HttpError", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown status.
        /// </summary>
        public static string UnknownStatus => ResourceManager.GetString("UnknownStatus", Culture);
    }
}
