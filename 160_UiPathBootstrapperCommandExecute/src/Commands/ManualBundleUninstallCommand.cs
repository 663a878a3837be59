/*
 * Removes a bundle's traces by hand, in two steps, both named by the product code. It first
 * deletes the bundle's key tree under the WOW6432Node Uninstall registry key, then deletes the
 * bundle's folder under Package Cache in the common application data folder. A failure in either
 * step is logged and yields -1, and a registry failure leaves the cache folder in place.
 */
using Microsoft.Win32;
using System;
using System.IO;
using UiPath.Bootstrapper.CommandExecuter.Options;

namespace UiPath.Bootstrapper.CommandExecuter.Commands
{
    class ManualBundleUninstallCommand : CommandBase
    {
        public ManualBundleUninstallCommand(ManualBundleUninstallOptions options) : base(options) { }

        private ManualBundleUninstallOptions Options => _options as ManualBundleUninstallOptions;

        private const string RegistryKeyParent = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string PackageCacheFolderName = @"Package Cache";

        protected override int ExecuteCommand()
        {
            try
            {
                RemoveFromRegistry();
                RemoveFromPackageCache();
                return 0;
            }
            catch (Exception ex)
            {
                // Caught here, so a registry or IO error returns -1 instead of reaching the catch
                // in Run; Run still logs the nonzero code.
                _log.Error(ex, $"Bundle uninstall from registry failed {ex}");
                return -1;
            }
        }

        private void RemoveFromRegistry()
        {
            // CreateSubKey opens the parent key and creates it if absent; throwOnMissingSubKey
            // false makes an already removed bundle a no-op rather than an error.
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(RegistryKeyParent))
            {
                registryKey.DeleteSubKeyTree(Options.ProductCode, throwOnMissingSubKey: false);
            }
        }

        private void RemoveFromPackageCache()
        {
            // Example: with product code {P}, the folder is <CommonApplicationData>\Package
            // Cache\{P}; a missing folder is skipped, otherwise it is deleted with all its
            // contents.
            string packageCacheFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), PackageCacheFolderName);
            string bundleCacheFolderPath = Path.Combine(packageCacheFolderPath, Options.ProductCode);
            if (Directory.Exists(bundleCacheFolderPath))
            {
                Directory.Delete(bundleCacheFolderPath, recursive: true);
            }
        }
    }
}
