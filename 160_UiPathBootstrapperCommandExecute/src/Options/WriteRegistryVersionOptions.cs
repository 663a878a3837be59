/*
 * Verb writeRegistryVersion; the bundle id names the Uninstall subkey, and the display version is
 * written to its DisplayVersion value.
 */
using CommandLine;

namespace UiPath.Bootstrapper.CommandExecuter.Options
{
    [Verb("writeRegistryVersion", HelpText = "Writes the display version into the registry.")]
    class WriteRegistryVersionOptions : OptionsBase
    {
        [Option('b', "bundleId", Required = true, HelpText = "Wix bundle provider key")]
        public string BundleId { get; set; }

        [Option('v', "displayVersion", Required = true, HelpText = "Display version to be written in the registry")]
        public string DisplayVersion { get; set; }
    }
}
