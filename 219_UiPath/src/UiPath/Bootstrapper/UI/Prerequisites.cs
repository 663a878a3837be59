using System;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using UiPath.Bootstrapper.UI.Localization;

namespace UiPath.Bootstrapper.UI
{
    /// <summary>
    /// What a machine needs before the server product is installed on it, read from what IIS,
    /// its extensions and the .NET Framework register on the machine. Each check gives the
    /// message to show when it fails.
    /// </summary>
    public static class Prerequisites
    {
        public static readonly Version MinimumIisVersion = new Version(8, 5);
        public static readonly Version MinimumAspNetCoreModuleVersion = new Version(13, 0);

        /// <summary>The .NET Framework 4.7.2 release number.</summary>
        public const int MinimumDotNetFrameworkRelease = 461808;

        /// <summary>The IIS components (InetStp\Components values) that the site needs.</summary>
        public static readonly string[] RequiredIisComponents = { "StaticContent", "DefaultDocument", "HttpErrors", "WebSockets", "WindowsAuthentication" };

        private const string IisKey = @"SOFTWARE\Microsoft\InetStp";
        private const string IisComponentsKey = @"SOFTWARE\Microsoft\InetStp\Components";
        private const string UrlRewriteKey = @"SOFTWARE\Microsoft\IIS Extensions\URL Rewrite";
        private const string AspNetCoreModuleKey = @"SOFTWARE\Microsoft\IIS Extensions\IIS AspNetCore Module V2";
        private const string DotNetFrameworkKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string AspNetCoreModuleName = "ASP.NET Core Module V2";

        /// <summary>
        /// The registry that the checks read; tests hand in their own root.
        /// </summary>
        internal static Func<RegistryKey> MachineRoot = () => Registry.LocalMachine;

        public static bool IsMinimumIisVersionInstalled(string productName, out string errorMessage)
        {
            var major = ReadInt(IisKey, "MajorVersion");
            var minor = ReadInt(IisKey, "MinorVersion");
            var installed = major.HasValue ? new Version(major.Value, minor ?? 0) : null;
            return Check(installed != null && installed >= MinimumIisVersion,
                string.Format(Resources.MinimumIisVersionNotFound, productName, MinimumIisVersion), out errorMessage);
        }

        /// <summary>
        /// An installed server product whose web.config holds encrypted sections can't be
        /// upgraded in place; no installed product passes.
        /// </summary>
        public static bool OrchestratorConfigLacksEncryptedSections(string upgradeCode, string productName, out string errorMessage)
        {
            var location = string.IsNullOrEmpty(upgradeCode)
                ? null
                : ProductInstallation.GetRelatedProducts(upgradeCode).FirstOrDefault(p => p.IsInstalled)?.InstallLocation;
            return ConfigLacksEncryptedSections(location, productName, out errorMessage);
        }

        internal static bool ConfigLacksEncryptedSections(string installLocation, string productName, out string errorMessage)
        {
            var webConfig = string.IsNullOrEmpty(installLocation) ? null : Path.Combine(installLocation, OrchestratorConfiguration.WebConfigFileName);
            var encrypted = webConfig != null && File.Exists(webConfig)
                && File.ReadAllText(webConfig).IndexOf("configProtectionProvider", StringComparison.OrdinalIgnoreCase) >= 0;
            return Check(!encrypted, string.Format(Resources.ConfigFileHasEncryptedSections, productName), out errorMessage);
        }

        public static bool IsUrlRewriteInstalled(string productName, out string errorMessage)
            => Check(ReadValue(UrlRewriteKey, "Version") != null, string.Format(Resources.IisUrlRewriteNotFound, productName), out errorMessage);

        public static bool IsDotNetFrameworkInstalled(string productName, out string errorMessage)
            => Check(ReadInt(DotNetFrameworkKey, "Release") >= MinimumDotNetFrameworkRelease, string.Format(Resources.DotNetFrameworkNotFound, productName), out errorMessage);

        public static bool IsIISCoreModuleInstalled(string productName, out string errorMessage)
        {
            var installed = Version.TryParse(ReadValue(AspNetCoreModuleKey, "Version") as string, out var version) && version >= MinimumAspNetCoreModuleVersion;
            return Check(installed, Common.Resources.Strings.GetIISCoreModuleNotFound(AspNetCoreModuleName, MinimumAspNetCoreModuleVersion.ToString()).LocalizedValue, out errorMessage);
        }

        public static bool AreWindowsFeaturesInstalled(string productName, out string errorMessage)
        {
            var missing = RequiredIisComponents.Where(c => ReadInt(IisComponentsKey, c) != 1).ToArray();
            return Check(missing.Length == 0, string.Format(Resources.WindowsFeaturesToBeInstalled, productName, string.Join(", ", missing)), out errorMessage);
        }

        private static bool Check(bool passed, string failureMessage, out string errorMessage)
        {
            errorMessage = passed ? string.Empty : failureMessage;
            return passed;
        }

        private static object ReadValue(string keyPath, string valueName)
        {
            using (var key = MachineRoot().OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName);
            }
        }

        private static int? ReadInt(string keyPath, string valueName) => ReadValue(keyPath, valueName) is int value ? value : null;
    }
}
