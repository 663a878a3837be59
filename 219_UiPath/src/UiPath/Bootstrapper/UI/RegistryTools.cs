using Microsoft.Win32;
using UiPath.Common;

namespace UiPath.Bootstrapper.UI
{
    /// <summary>
    /// What installed products leave in the 32-bit view of the machine's registry.
    /// </summary>
    public static class RegistryTools
    {
        private const string UninstallKeyParent = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string DisplayVersionValue = "DisplayVersion";
        private const string OrchestratorInstallLocationKey = @"SOFTWARE\UiPath\UiPath Orchestrator";
        private const string OrchestratorInstallLocationValue = "InstallDir";

        /// <summary>
        /// The display version of an installed product or bundle, null when it has none; throws for
        /// a display version that is not a valid version.
        /// </summary>
        public static SemanticVersion GetDisplayVersionByProductCode(string productCode)
        {
            var displayVersion = ReadString(UninstallKeyParent + productCode, DisplayVersionValue);
            return string.IsNullOrWhiteSpace(displayVersion) ? null : new SemanticVersion(displayVersion);
        }

        /// <summary>
        /// The folder that the Orchestrator package was installed to, null when it is not installed.
        /// </summary>
        public static string GetOrchestratorInstallationPath()
            => ReadString(OrchestratorInstallLocationKey, OrchestratorInstallLocationValue);

        internal static string ReadString(string keyPath, string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = baseKey.OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName) as string;
            }
        }
    }
}
