/*
 * Declares the switches shared by every verb; the CommandLineParser library fills them in, and
 * they are then copied into DatabaseOperationsConfiguration. Only the configuration path is
 * required, database type falls back to Default, and the Hidden flavor options are left out of the
 * generated help.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Options
{
    public abstract class BaseOptions
    {
        [Option('d', "database-type", HelpText = "The type of database to upgrade. Values are: Default, Insights, TestAutomation.", Default = "Default")]
        public string DatabaseType { get; set; }

        [Option('c', "configuration-path", Required = true, HelpText = "Path to Orchestrator configuration file.")]
        public string ConfigurationPath { get; set; }

        [Option("connection-string", HelpText = "Connection string for the database. Overrides the connection string in the configuration file.")]
        public string ConnectionString { get; set; }

        [Option('f', "flavor", Hidden = true, HelpText = "Configuration Flavor.")]
        public string Flavor { get; set; }

        [Option("flavors-path", Hidden = true, HelpText = "Path to Flavors.json file.")]
        public string FlavorsPath { get; set; }
    }
}
