/*
 * Defines the update-config verb's two options: -w for the Web.config path and -a for the JSON
 * settings file that the migration rewrites.
 */
using CommandLine;

namespace UiPath.WebhookService.Migration
{
    [Verb(MigrateConfigurationVerb)]
    public class UpdateConfigurationOptions
    {
        private const string MigrateConfigurationVerb = "update-config";

        [Option('w',"webConfigFile", Required = true, Default = "Web.config", HelpText = "The web config file to be migrated.")]
        public string WebConfigFile { get; set; }

        [Option('a',"appSettingsFile", Required = true, Default = "appsettings.json", HelpText = "The webhook service appSettings.json.")]
        public string AppSettingsFile { get; set; }
    }
}
