/*
 * Writes the DisplayVersion string value under the Uninstall registry key named by the bundle id,
 * creating the key if needed. Returns -1 only when the key cannot be opened or created.
 */
using Microsoft.Win32;
using UiPath.Bootstrapper.CommandExecuter.Options;

namespace UiPath.Bootstrapper.CommandExecuter.Commands
{
    class WriteRegistryVersionCommand : CommandBase
    {
        public WriteRegistryVersionCommand(WriteRegistryVersionOptions options) : base(options) { }

        private const string RegistryKeyParent = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string RegistryValueName = "DisplayVersion";

        private WriteRegistryVersionOptions Options => _options as WriteRegistryVersionOptions;

        protected override int ExecuteCommand()
        {
            // Example: bundle id {B} gives
            // SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B} under
            // HKEY_LOCAL_MACHINE.
            string registryKey = RegistryKeyParent + Options.BundleId;
            var bundleRegistryKey = Registry.LocalMachine.CreateSubKey(registryKey);

            if(bundleRegistryKey == null)
            {
                _log.Error("Cannot create the registry key!");
                return -1;
            }

            // A string argument stores the version as a string value and replaces any earlier
            // DisplayVersion.
            bundleRegistryKey.SetValue(RegistryValueName, Options.DisplayVersion);
            _log.Debug("Display version {0} written successfully to key {1}", Options.DisplayVersion, registryKey);

            return 0;
        }
    }
}
