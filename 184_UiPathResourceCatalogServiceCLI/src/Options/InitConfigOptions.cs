/*
 * Command-line options for init-config, which ConfigHandler.InitConfigAsync writes into
 * appsettings.Production.json. The parser requires the connection string, identity authority and
 * URL; only the output path has a default.
 */
using CommandLine;

namespace UiPath.ResourceCatalogService.CLI.Options
{
    [Verb("init-config", HelpText = "Initial configuration of the service")]
    public class InitConfigOptions
    {
        [Option('c', "connection-string", Required = true, HelpText = "The connection string to the database.")]
        public string ConnectionString { get; set; }

        [Option('i', "identity-authority", Required = true, HelpText = "The authority for the identity provider.")]
        public string IdentityServiceAuthority { get; set; }

        /// <summary>
        /// A relative path resolves against the working directory.
        /// </summary>
        [Option('o', "output-path", Required = false, HelpText = "Output path for the configuration file", Default = ".")]
        public string OutputPath { get; set; }

        [Option("orch-url", Required = true, HelpText = "URL to Orchestrator")]
        public string OrchestratorUrl { get; set; }
    }
}
