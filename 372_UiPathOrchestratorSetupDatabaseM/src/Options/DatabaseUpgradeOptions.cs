/*
 * Verb upgrade-database. An empty or absent target migration sends Program down the
 * update-to-latest path, which is the only path that uses the password settings; when a target is
 * given, those settings are ignored.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Options
{
    [Verb("upgrade-database", HelpText = "Start a database upgrade. Will create the database if it is missing.")]
    public class DatabaseUpgradeOptions : BaseOptions
    {
        [Option('m', "target-migration", HelpText = "The target migration to update to. If missing, will update to latest.")]
        public string TargetMigration { get; set; }

        [Option("host-admin-password", HelpText = "The password to set for the host admin user.")]
        public string HostAdminPassword { get; set; }

        /// <summary>
        /// This is a switch and reads false when absent, so the latest path always sets the
        /// one-time flag on a Default database.
        /// </summary>
        [Option("change-host-admin-password", HelpText = "Force changing the host admin password at first login.")]
        public bool ChangeHostAdminPassword { get; set; }

        [Option("tenant-admin-password", HelpText = "The password to set for the default tenant admin user.")]
        public string TenantAdminPassword { get; set; }

        [Option("change-tenant-admin-password", HelpText = "Force changing the default tenant admin password at first login.")]
        public bool ChangeTenantAdminPassword { get; set; }
    }
}
