namespace UiPath.Studio.Contracts.Configuration
{
    /// <summary>
    /// Folders of the installed product.
    /// </summary>
    public interface IPathConstants
    {
        /// <summary>
        /// The folder of the packages deployed with the product.
        /// </summary>
        string LocalPackagesFolder { get; }

        /// <summary>
        /// The folder that new projects are created in unless the user picks another.
        /// </summary>
        string DefaultProjectFolder { get; }

        /// <summary>
        /// The folder where the entitlements granted to the user are cached between runs.
        /// </summary>
        string EntitlementsStorageFolder { get; }

        /// <summary>The folder that holds the project templates.</summary>
        string ProjectTemplatesFolder { get; }

        /// <summary>The product's folder in the user's local application data.</summary>
        string ProductFolder { get; }

        /// <summary>The studio's settings file.</summary>
        string SettingsFilePath { get; }

        /// <summary>The file of the recently used items.</summary>
        string UsageHistoryFilePath { get; }

        /// <summary>The folder of the plug-ins the user installed.</summary>
        string PluginsFolder { get; }

        /// <summary>The extensions' setup program.</summary>
        string SetupExtensionsExecutable { get; }

        /// <summary>The folder of the native libraries that the extensions' setup program runs in.</summary>
        string NativeLibrariesFolder { get; }

        /// <summary>The assistant's folder and program name.</summary>
        string AssistantFolder { get; }

        string AssistantExecutableName { get; }

        /// <summary>The folder of the user's own project templates.</summary>
        string CustomProjectTemplatesFolder { get; }

        /// <summary>The file of the activities the user marked as favorites.</summary>
        string FavoriteActivitiesXml { get; }

        /// <summary>The file of the activities the user added last.</summary>
        string RecentActivitiesXml { get; }
    }

    public static class PathConstantsExtensions
    {
        extension(IPathConstants pathConstants)
        {
            /// <summary>The folder of the running program.</summary>
            public string ExecutingFolder => System.AppDomain.CurrentDomain.BaseDirectory;

            /// <summary>The product's folder in the user's roaming application data (shared by the user's machines).</summary>
            public string ProductFolderForRoamingUser => System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "UiPath");
        }
    }
}
