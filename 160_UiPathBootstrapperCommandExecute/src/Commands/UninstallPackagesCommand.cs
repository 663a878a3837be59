/*
 * Uninstalls each product code in turn through msiexec. It stops at the first code whose uninstall
 * returns nonzero or throws, and returns that code, or -1 for an exception; codes after a failure
 * are not attempted.
 */
using System;
using UiPath.Bootstrapper.CommandExecuter.Options;

namespace UiPath.Bootstrapper.CommandExecuter.Commands
{
    class UninstallPackagesCommand : CommandBase
    {
        public UninstallPackagesCommand(UninstallPackagesOptions options) : base(options) { }

        private UninstallPackagesOptions Options => _options as UninstallPackagesOptions;

        protected override int ExecuteCommand()
        {
            // Starts at -1, so an empty product code list returns -1 without running msiexec.
            int result = -1;

            foreach (string productCode in Options.ProductCodes)
            {
                _log.Debug("Uninstalling product code {0} ...", productCode);
                try
                {
                    // MsiTools waits for msiexec to exit; 0 means success, and any other exit code
                    // ends the loop below.
                    result = MsiTools.UninstallProductCode(productCode);
                    _log.Debug("Product code {0} uninstalled successfully!", productCode);
                }
                catch (Exception e)
                {
                    _log.Error(e, "Uninstalling product code {0} failed!", productCode);
                    result = -1;
                }

                // Example: for codes A, B, C where B exits with 1, A and B run, 1 is returned and
                // C is skipped.
                if (result != 0)
                    return result;
            }

            return result;
        }
    }
}
