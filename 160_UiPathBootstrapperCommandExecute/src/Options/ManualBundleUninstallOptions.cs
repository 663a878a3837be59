/*
 * Verb uninstallBundle; its required product code names both the registry key and the cache folder
 * that ManualBundleUninstallCommand removes.
 */
using CommandLine;

namespace UiPath.Bootstrapper.CommandExecuter.Options
{
    [Verb("uninstallBundle", HelpText = "Uninstalls a WiX Bundle from registry.")]
    class ManualBundleUninstallOptions : OptionsBase
    {
        [Option('p', "productCode", Required = true, HelpText = "Bundle product code")]
        public string ProductCode { get; set; }
    }
}
