namespace UiPath.Studio.Core.LocalizationResources {
    /// <summary>The texts of the resource file beside this class.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    public class ExceptionMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        internal ExceptionMessages() { }
        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("UiPath.Studio.Core.LocalizationResources.ExceptionMessages", typeof(ExceptionMessages).Assembly);
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        public static string RestoreBadFeedInvalidPackages => ResourceManager.GetString("RestoreBadFeedInvalidPackages", Culture);
    }
}
