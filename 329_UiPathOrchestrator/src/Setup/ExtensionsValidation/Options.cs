/*
 * Defines the command-line options for the extensions validation tool, bound from attributes by
 * the CommandLine parser. Only the configuration path is required.
 */
using System.Collections.Generic;
using CommandLine;

namespace UiPath.Orchestrator.Setup.ExtensionsValidation
{
    public class Options
    {
        [Option('c', "configuration-path", HelpText = "Path to Orchestrator configuration file.", Required = true)]
        public string ConfigurationPath { get; set; }

        [Option("nlog-extensions-path", HelpText = "Path to NLog Extensions. If not provider it will be extracted from --configuration-path", Required = false)]
        public string NLogExtensionsPath { get; set; }

        [Option("plugins-path", HelpText = "Path to Plugins. If not provider it will be extracted from --configuration-path",  Required = false)]
        public string PluginsPath { get; set; }

        /// <summary>
        /// Separator ',' splits a single argument, so 'A,B' becomes ["A","B"]. Program treats an
        /// empty list the same as an absent one.
        /// </summary>
        [Option("excluded-extensions", Separator = ',', HelpText = "Excluded extensions.", Default = null, Required = false)]
        public IList<string> ExcludedExtensions { get; set; }

        /// <summary>
        /// Hidden options are left out of help output. Program copies them into AppDomain data.
        /// </summary>
        [Option("flavor", HelpText = "Configuration Flavor.", Hidden = true)]
        public string Flavor { get; set; }

        [Option("flavors-path", HelpText = "Path to Flavors.json file.", Hidden = true)]
        public string FlavorsPath { get; set; }
    }
}
