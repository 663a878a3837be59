using System;
using System.IO;
using UiPath.Studio.Contracts.Configuration;

namespace UiPath.Studio.App.Configuration
{
    /// <summary>
    /// The folders and files of the installed studio: the product's folder in the user's local
    /// application data holds the settings, the usage history and the plug-ins; the installation
    /// folder (the running program's) holds the tools shipped with it.
    /// </summary>
    public sealed class PathConstants : IPathConstants
    {
        private readonly string _installFolder = AppDomain.CurrentDomain.BaseDirectory;

        public string ProductFolder { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UiPath");

        public string LocalPackagesFolder => Path.Combine(_installFolder, "Packages");

        public string DefaultProjectFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "UiPath");

        public string EntitlementsStorageFolder => Path.Combine(ProductFolder, "Entitlements");

        public string ProjectTemplatesFolder => Path.Combine(_installFolder, "ProjectTemplates");

        public string SettingsFilePath => Path.Combine(ProductFolder, "Studio.settings");

        public string UsageHistoryFilePath => Path.Combine(ProductFolder, "UsageHistory.json");

        public string PluginsFolder => Path.Combine(ProductFolder, "Plugins");

        public string NativeLibrariesFolder => Path.Combine(_installFolder, "SetupExtensions");

        public string SetupExtensionsExecutable => Path.Combine(NativeLibrariesFolder, "SetupExtensions.exe");

        public string AssistantFolder => Path.Combine(_installFolder, "UiPath.Assistant");

        public string AssistantExecutableName => "UiPath.Assistant.exe";

        public string CustomProjectTemplatesFolder => Path.Combine(ProductFolder, "ProjectTemplates");

        public string FavoriteActivitiesXml => Path.Combine(ProductFolder, "FavoriteActivities.xml");

        public string RecentActivitiesXml => Path.Combine(ProductFolder, "RecentActivities.xml");
    }

    /// <summary>
    /// Where earlier versions of the studio kept its files: the product's folder in the user's roaming application
    /// data.
    /// </summary>
    public sealed class LegacyPathConstants : ILegacyPathConstants
    {
        private readonly string _legacyFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UiPath");

        public string SettingsFilePath => Path.Combine(_legacyFolder, "Studio.settings");

        public string UsageHistoryFilePath => Path.Combine(_legacyFolder, "UsageHistory.json");

        public string PluginsFolder => Path.Combine(_legacyFolder, "Plugins");

        public string FavoriteActivitiesXml => Path.Combine(_legacyFolder, "FavoriteActivities.xml");

        public string RecentActivitiesXml => Path.Combine(_legacyFolder, "RecentActivities.xml");
    }
}
