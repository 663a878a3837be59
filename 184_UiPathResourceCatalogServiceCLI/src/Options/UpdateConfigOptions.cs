/*
 * Options for update-config, which patches an existing appsettings.Production.json in OutputPath.
 * Unlike init-config it takes no connection string, since that section is left unchanged.
 */
using CommandLine;

namespace UiPath.ResourceCatalogService.CLI.Options
{
    [Verb("update-config", HelpText = "Updated configuration of the service")]
    public class UpdateConfigOptions
    {
        [Option('i', "identity-authority", Required = true, HelpText = "The authority for the identity provider.")]
        public string IdentityServiceAuthority { get; set; }

        [Option('o', "output-path", Required = false, HelpText = "Output path for the configuration file", Default = ".")]
        public string OutputPath { get; set; }

        [Option("orch-url", Required = true, HelpText = "URL to Orchestrator")]
        public string OrchestratorUrl { get; set; }
    }
}
