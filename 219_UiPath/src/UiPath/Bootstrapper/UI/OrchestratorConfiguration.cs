using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UiPath.Bootstrapper.UI
{
    /// <summary>
    /// The settings of an installed Orchestrator, read from the web.config in its folder (its
    /// appSettings and how IIS hosts it). A folder without a web.config reads as empty settings.
    /// </summary>
    public class OrchestratorConfiguration
    {
        public const string WebConfigFileName = "web.config";
        public const string DefaultNugetPackagesPath = "~/Packages";
        public const string DefaultFileSystemStorageLocation = @"RootPath=.\Storage";

        private const string NugetPackagesPathKey = "NuGet.Packages.Path";
        private const string StorageTypeKey = "Storage.Type";
        private const string StorageLocationKey = "Storage.Location";
        private const string ExternalAuthPrefix = "ExternalAuth.";
        private const string EnabledSuffix = ".Enabled";
        private const string FileSystemStorageType = "FileSystem";

        private readonly Dictionary<string, string> _appSettings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OrchestratorConfiguration(string installationPath)
        {
            var webConfigPath = string.IsNullOrWhiteSpace(installationPath) ? null : Path.Combine(installationPath, WebConfigFileName);
            if (webConfigPath == null || !File.Exists(webConfigPath))
            {
                return;
            }

            var document = XDocument.Load(webConfigPath);
            foreach (var add in document.Descendants("appSettings").Elements("add"))
            {
                var key = (string)add.Attribute("key");
                if (key != null)
                {
                    _appSettings[key] = (string)add.Attribute("value");
                }
            }

            InstalledVersionIsAspNetCore = document.Descendants("system.webServer").Elements("aspNetCore").Any();
        }

        /// <summary>
        /// True when IIS hosts the installed version through the ASP.NET Core module.
        /// </summary>
        public bool InstalledVersionIsAspNetCore { get; }

        /// <summary>
        /// True when packages are kept in a folder of their own rather than in the storage.
        /// </summary>
        public bool UseLegacyNugetStorage => _appSettings.ContainsKey(NugetPackagesPathKey);

        public bool IsDefaultNugetPackagesPath =>
            !_appSettings.TryGetValue(NugetPackagesPathKey, out var path)
            || string.Equals(path, DefaultNugetPackagesPath, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The file system is the storage when no other type is set.
        /// </summary>
        public bool UseFileSystemStorage =>
            !_appSettings.TryGetValue(StorageTypeKey, out var type)
            || string.IsNullOrWhiteSpace(type)
            || string.Equals(type, FileSystemStorageType, StringComparison.OrdinalIgnoreCase);

        public bool IsFileSystemStorageLocationDefault =>
            !_appSettings.TryGetValue(StorageLocationKey, out var location)
            || string.IsNullOrWhiteSpace(location)
            || string.Equals(location, DefaultFileSystemStorageLocation, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// True when any external login provider has its Enabled setting on.
        /// </summary>
        public bool IsAnyExternalProviderEnabled() => _appSettings.Any(setting =>
            setting.Key.StartsWith(ExternalAuthPrefix, StringComparison.OrdinalIgnoreCase)
            && setting.Key.EndsWith(EnabledSuffix, StringComparison.OrdinalIgnoreCase)
            && bool.TryParse(setting.Value, out var enabled) && enabled);
    }
}
