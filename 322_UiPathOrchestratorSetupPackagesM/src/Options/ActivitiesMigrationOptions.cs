/*
 * Command-line options of the hidden "activities" verb, which migrates the default libraries from
 * a local folder; all three paths are required.
 */
using CommandLine;

namespace UiPath.Orchestrator.Setup.PackagesMigration.Options
{
    [Verb("activities", HelpText = "Migrate default Libraries in Cloud.", Hidden = true)]
    public class ActivitiesMigrationOptions
    {
        [Option("application-path", Required = true, HelpText = "Path to Orchestrator Application.")]
        public string ApplicationPath { get; set; }

        [Option("destination-path", Required = true, HelpText = "Destination path for the activities.")]
        public string DestinationPath { get; set; }

        [Option("source-folder", Required = true, HelpText = "Folder to migrate from.")]
        public string SourceFolder { get; set; }
    }
}
