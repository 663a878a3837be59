/*
 * Holds the five settings that DatabaseOperationsManager needs to choose and build a database
 * migrator. The constructor copies each value from the parsed command-line options once, so later
 * changes to the options object do not reach it. ToString lists each setting on its own line.
 */
using System;
using UiPath.Orchestrator.Setup.DatabaseMigration.Options;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.DatabaseOperations
{
    public class DatabaseOperationsConfiguration
    {
        public DatabaseOperationsConfiguration(BaseOptions options)
        {
            ConfigurationPath = options.ConfigurationPath;
            ConnectionString = options.ConnectionString;
            Flavor = options.Flavor;
            FlavorsPath = options.FlavorsPath;
            DatabaseType = options.DatabaseType;
        }

        public string DatabaseType { get; set; }
        public string ConfigurationPath { get; set; }
        public string ConnectionString { get; set; }
        public string Flavor { get; set; }
        public string FlavorsPath { get; set; }

        /// <summary>
        /// A null property shows up as an empty value after its label, because string concatenation
        /// treats null as empty.
        /// </summary>
        public override string ToString() =>
            "DatabaseType: " + DatabaseType + Environment.NewLine +
            "ConfigurationPath: " + ConfigurationPath + Environment.NewLine +
            "ConnectionString: " + ConnectionString + Environment.NewLine +
            "Flavor: " + Flavor + Environment.NewLine +
            "FlavorsPath: " + FlavorsPath + Environment.NewLine;
    }
}
