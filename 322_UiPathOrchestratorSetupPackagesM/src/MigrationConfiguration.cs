using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    /// <summary>
    /// Settings of a packages migration: the database, the destination storage and the legacy feed folders.
    /// </summary>
    public class MigrationConfiguration
    {
        public string InstanceKey        { get; set; }
        public string ApplicationPath    { get; set; }
        public string ConnectionString   { get; set; }
        public string StorageType        { get; set; }
        public string StorageLocation    { get; set; }
        public string NuGetProcessesPath { get; set; }
        public string NuGetLibrariesPath { get; set; }
        public bool   Retrying           { get; set; }

        public static MigrationConfiguration FromValues(string instanceKey, string applicationPath, string connectionString, string storageType,
                                                        string storageLocation, string nuGetProcessesPath, string nuGetLibrariesPath) =>
            new MigrationConfiguration
            {
                InstanceKey        = instanceKey,
                ApplicationPath    = applicationPath,
                ConnectionString   = connectionString,
                StorageType        = storageType,
                StorageLocation    = storageLocation,
                NuGetProcessesPath = nuGetProcessesPath,
                NuGetLibrariesPath = nuGetLibrariesPath
            };

        /// <summary>
        /// Reads the database connection string ("Default") of the application's web.config, when there is one,
        /// and stores the packages in the file system under the destination path.
        /// </summary>
        public static MigrationConfiguration FromWebConfig(string applicationPath, string destinationPath)
        {
            var config = FromValues(null, applicationPath, null, "FileSystem", "RootPath=" + destinationPath, null, null);
            var webConfig = Path.Combine(applicationPath, "web.config");

            if (File.Exists(webConfig))
                config.ConnectionString = XDocument.Load(webConfig).Descendants("connectionStrings").Elements("add")
                                                   .FirstOrDefault(x => (string)x.Attribute("name") == "Default")?.Attribute("connectionString")?.Value;
            return config;
        }
    }
}
