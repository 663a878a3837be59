/*
 * Verb uninstallPackages; ProductCodes collects the values given after -p, and
 * UninstallPackagesCommand uninstalls them in order.
 */
using CommandLine;
using System.Collections.Generic;

namespace UiPath.Bootstrapper.CommandExecuter.Options
{
    [Verb("uninstallPackages", HelpText = "Uninstalls localized packages provided by a product code list.")]
    class UninstallPackagesOptions : OptionsBase
    {
        [Option('p', "productCodes", Required = true, HelpText = "Black separated product codes to be used for uninstall")]
        public IEnumerable<string> ProductCodes { get; set; }
    }
}
