using NuGet.Common;
using NuGet.Configuration;

namespace UiPath.Shared.Configuration
{
    internal static class UserConfiguration
    {
        /// <summary>
        /// The user's own NuGet configuration file, the one NuGet writes to.
        /// </summary>
        public static string NuGetConfigFile =>
            Path.Combine(NuGetEnvironment.GetFolderPath(NuGetFolderPath.UserSettingsDirectory), Settings.DefaultSettingsFileName);
    }
}
