/*
 * Describes one planned action and the package ids it covers, built only through the three
 * factories (one package, all three MSIs, or none). `InstallManager` reads `Action` and
 * `PackageIds` while planning. It also derives, from package states in the shared bundle data, the
 * product codes and names of selected packages detected as localized builds.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Linq;
using UiPath.Bootstrapper.UI.BurnIntegration;

namespace UiPath.Bootstrapper.UI
{
    using BundleData = BurnIntegration.BootstrapperApplicationData.Bundle;

    public class Operation
    {
        private string _installedLocalizedCodes;
        public LaunchAction Action { get; private set; }
        public string[] PackageIds { get; private set; }
        public BundleData Bundle { get; private set; }

        /// <summary>
        /// Computed on first read and then cached. A non-null empty string is cached too, so later
        /// changes to package states are not reflected.
        /// </summary>
        public string InstalledLocalizedCodes => _installedLocalizedCodes ?? (_installedLocalizedCodes = GetInstalledLocalizedCodes());

        /// <summary>
        /// Private so instances come only from the factory methods.
        /// </summary>
        private Operation() { }

        public static Operation CreatePackageOperation(BundleData bundle, LaunchAction action, string packageId)
        {
            return new Operation
            {
                Bundle = bundle,
                Action = action,
                PackageIds = new string[] { packageId }
            };
        }

        public static Operation CreateForAll(BundleData bundle, LaunchAction action)
        {
            return new Operation
            {
                Bundle = bundle,
                Action = action,
                PackageIds = new string[]{ InstallManager.StudioPackageId, InstallManager.OrchestratorPackageId, InstallManager.DriverPackageId }
            };
        }

        public static Operation CreateForNone(BundleData bundle, LaunchAction action)
        {
            return new Operation
            {
                Bundle = bundle,
                Action = action,
                PackageIds = new string[] { }
            };
        }

        public string GetDisplayNamesOfCurrentProducts()
        {
            // Joins the display names of selected packages detected as localized builds with ", ".
            // It returns an empty string when there are none.
            var productsToUpdate = Bundle.Packages.Where(p => p.Value.CurrentState == InstalledPackageState.LocalizedBundleVersionInstalled && PackageIds.Contains(p.Key)).Select(p => p.Value.DisplayName);
            if (!productsToUpdate.Any())
            {
                return string.Empty;
            }

            return string.Join(", ", productsToUpdate);
        }

        private string GetInstalledLocalizedCodes()
        {
            // Only uninstall operations remove localized builds; for every other action the list
            // is empty.
            if(Action != LaunchAction.Uninstall)
            {
                return string.Empty;
            }

            // Codes are joined with single spaces, which is the form `SetUninstallVariables`
            // passes to the engine variable.
            var codesToUninstall = Bundle.Packages.Where(p => p.Value.CurrentState == InstalledPackageState.LocalizedBundleVersionInstalled && PackageIds.Contains(p.Key)).Select(p => p.Value.InstalledProductCode);
            if (!codesToUninstall.Any())
            {
                return string.Empty;
            }

            return string.Join(" ", codesToUninstall);
        }
    }
}
