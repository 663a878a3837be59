/*
 * Command-line options of the "start" verb. The required options locate the application, the
 * database, the storage provider and the two NuGet package folders. The optional ones set the
 * worker count, the tenant ID range, the resume timestamp and the retry and silent switches.
 */
using System;
using System.Globalization;
using CommandLine;

namespace UiPath.Orchestrator.Setup.PackagesMigration.Options
{
    [Verb("start", HelpText = "Start migrating packages.")]
    public class StartMigrationOptions
    {
        [Option("instance-key", Default = null, Hidden = true, HelpText = "Key of the Orchestrator deployment.")]
        public string InstanceKey { get; set; }

        [Option("application-path", Required = true, HelpText = "Path to Orchestrator Application.")]
        public string ApplicationPath { get; set; }

        [Option("connection-string", Required = true, HelpText = "Database connection string.")]
        public string ConnectionString { get; set; }

        [Option("storage-type", Required = true, HelpText = "Storage type (FileSystem, Azure, Amazon, Minio).")]
        public string StorageType { get; set; }

        [Option("storage-location", Required = true, HelpText = "Connection string for the storage provider.")]
        public string StorageLocation { get; set; }

        [Option("processes-path", Required = true, HelpText = "Path to where NuGet process packages are stored.")]
        public string NuGetProcessesPath { get; set; }

        [Option("libraries-path", Required = true, HelpText = "Path to where NuGet library packages are stored.")]
        public string NuGetLibrariesPath { get; set; }

        [Option("workers", Default = 1, HelpText = "Number of Worker threads.")]
        public int Workers { get; set; }

        [Option("first-tenant", Default = 0, HelpText = "Tenant ID to begin with.")]
        public int FirstTenantId { get; set; }

        /// <summary>
        /// With the defaults 0 and int.MaxValue the range covers every non-negative tenant ID.
        /// </summary>
        [Option("last-tenant", Default = int.MaxValue, HelpText = "Tenant ID to end with.")]
        public int LastTenantId { get; set; }

        /// <summary>
        /// The string is kept raw here and converted only by ParseTimestamp.
        /// </summary>
        [Option("timestamp", Default = null, HelpText = "Timestamp to begin with (yyyy-MM-dd HH:mm:ss,fff).")]
        public string Timestamp { get; set; }

        [Option("retry", Default = false, HelpText = "Add this parameter to migrate only failed/missing packages.")]
        public bool Retrying { get; set; }

        [Option("silent", Default = false, HelpText = "Show only errors and migration stats.")]
        public bool Silent { get; set; }

        /// <summary>
        /// The hours are on a 24-hour clock, and the milliseconds follow a comma, not a dot.
        /// </summary>
        private const string _timestampFormat = "yyyy-MM-dd HH:mm:ss,fff";

        public DateTimeOffset ParseTimestamp()
        {
            // A missing or non-matching value gives DateTimeOffset.MinValue, which no creation
            // time precedes. The string carries no offset, so with DateTimeStyles.None a match is
            // read with the machine's local offset.
            return DateTimeOffset.TryParseExact(Timestamp, _timestampFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result) ? result : DateTimeOffset.MinValue;
        }
    }
}
