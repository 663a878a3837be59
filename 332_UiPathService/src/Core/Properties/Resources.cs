using System.Globalization;
using System.Resources;

namespace UiPath.Service.Core.Properties
{
    /// <summary>
    /// The robot service's messages, from Resources.resx. The product's own texts are not in the sources: these are
    /// plain English texts.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Service.Core.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string Robot_LocalLicenseMissing => ResourceManager.GetString("Robot_LocalLicenseMissing", Culture);

        internal static string Robot_InvalidSmartCardUsage => ResourceManager.GetString("Robot_InvalidSmartCardUsage", Culture);

        internal static string Robot_FailedInstallPackage => ResourceManager.GetString("Robot_FailedInstallPackage", Culture);
    }
}
