namespace UiPath.Studio.Core.LocalizationResources {
    /// <summary>The texts of the resource file beside this class.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    public class strings {
        private static global::System.Resources.ResourceManager resourceMan;
        internal strings() { }
        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("UiPath.Studio.Core.LocalizationResources.strings", typeof(strings).Assembly);
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        public static string Dependency_Conflict_BetweenThemselves_Row1 => ResourceManager.GetString("Dependency_Conflict_BetweenThemselves_Row1", Culture);
        public static string Dependency_Conflict_BetweenThemselves_Row2 => ResourceManager.GetString("Dependency_Conflict_BetweenThemselves_Row2", Culture);
        public static string Dependency_Conflict_Error => ResourceManager.GetString("Dependency_Conflict_Error", Culture);
        public static string Dependency_Conflict_ListHeader => ResourceManager.GetString("Dependency_Conflict_ListHeader", Culture);
        public static string Dependency_Conflict_ListHeader_Cousin => ResourceManager.GetString("Dependency_Conflict_ListHeader_Cousin", Culture);
        public static string Dependency_Conflict_ListHeader_Downgrade => ResourceManager.GetString("Dependency_Conflict_ListHeader_Downgrade", Culture);
        public static string Dependency_Conflict_Title => ResourceManager.GetString("Dependency_Conflict_Title", Culture);
        public static string Dependency_Conflict_Warning => ResourceManager.GetString("Dependency_Conflict_Warning", Culture);
        public static string Dependency_Conflict_WithCurrentProject => ResourceManager.GetString("Dependency_Conflict_WithCurrentProject", Culture);
        public static string Dependency_Cycle_DependsOn => ResourceManager.GetString("Dependency_Cycle_DependsOn", Culture);
        public static string Dependency_Cycle_ListHeader => ResourceManager.GetString("Dependency_Cycle_ListHeader", Culture);
        public static string Dependency_Downgrade_Message => ResourceManager.GetString("Dependency_Downgrade_Message", Culture);
        public static string Dependency_Downgrade_Title => ResourceManager.GetString("Dependency_Downgrade_Title", Culture);
        public static string Dependency_Downgrade_Warning => ResourceManager.GetString("Dependency_Downgrade_Warning", Culture);
        public static string FileIsReadOnly => ResourceManager.GetString("FileIsReadOnly", Culture);
        public static string PackageCanNotBeInstalled => ResourceManager.GetString("PackageCanNotBeInstalled", Culture);
        public static string PackageOperation_ProjectReload => ResourceManager.GetString("PackageOperation_ProjectReload", Culture);
        public static string PackageOperation_RemoveReference => ResourceManager.GetString("PackageOperation_RemoveReference", Culture);
        public static string PackageOperation_Repair => ResourceManager.GetString("PackageOperation_Repair", Culture);
        public static string PackageOperation_RestoreDependencies => ResourceManager.GetString("PackageOperation_RestoreDependencies", Culture);
        public static string ProjectNameDependencyConflictWarning => ResourceManager.GetString("ProjectNameDependencyConflictWarning", Culture);
        public static string ValidateProject_LoadingForm_Title => ResourceManager.GetString("ValidateProject_LoadingForm_Title", Culture);
    }
}
