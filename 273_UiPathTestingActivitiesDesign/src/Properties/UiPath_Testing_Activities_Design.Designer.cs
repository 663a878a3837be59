namespace UiPath.Testing.Activities.Design.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UiPath_Testing_Activities_Design {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal UiPath_Testing_Activities_Design() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Testing.Activities.Design.Properties.UiPath_Testing_Activities_Design", typeof(UiPath_Testing_Activities_Design).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to Testing.
        /// </summary>
        internal static string SettingsTabDisplayName => ResourceManager.GetString("SettingsTabDisplayName", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Settings of the testing activities.
        /// </summary>
        internal static string SettingsTabDescription => ResourceManager.GetString("SettingsTabDescription", Culture);

        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        internal static string SectionGenericDisplayName => ResourceManager.GetString("SectionGenericDisplayName", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Settings for all testing activities.
        /// </summary>
        internal static string SectionGenericDescription => ResourceManager.GetString("SectionGenericDescription", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Verification messages.
        /// </summary>
        internal static string VerifyActivitiesOutputFormatDisplayName => ResourceManager.GetString("VerifyActivitiesOutputFormatDisplayName", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The formats of the messages that the verify activities write.
        /// </summary>
        internal static string VerifyActivitiesOutputFormatDescription => ResourceManager.GetString("VerifyActivitiesOutputFormatDescription", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Keep screenshots.
        /// </summary>
        internal static string KeepScreenshots => ResourceManager.GetString("KeepScreenshots", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Screenshots folder.
        /// </summary>
        internal static string ScreenshotsPath => ResourceManager.GetString("ScreenshotsPath", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Verify Expression message format.
        /// </summary>
        internal static string VerifyExpressionOutputFormat => ResourceManager.GetString("VerifyExpressionOutputFormat", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Verify Expression With Operator message format.
        /// </summary>
        internal static string VerifyExpressionWithOperatorOutputFormat => ResourceManager.GetString("VerifyExpressionWithOperatorOutputFormat", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Verify Control Attribute message format.
        /// </summary>
        internal static string VerifyControlAttributeOutputFormat => ResourceManager.GetString("VerifyControlAttributeOutputFormat", Culture);
    }
}
