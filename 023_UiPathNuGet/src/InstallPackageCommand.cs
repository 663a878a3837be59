using System;
using NuGet.Common;
using NuGet.Configuration;

namespace UiPath.NuGet
{
    /// <summary>
    /// A request to install packages: the log its steps write to and the download events its
    /// caller follows.
    /// </summary>
    public class InstallPackageCommand
    {
        /// <summary>
        /// The folder packages are installed into: NuGet's global packages folder (NUGET_PACKAGES
        /// when set, else the user's .nuget/packages).
        /// </summary>
        public static string DefaultPackagesFolder { get; } = SettingsUtility.GetGlobalPackagesFolder(NullSettings.Instance);

        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// Raised when a package download of this command starts, finishes or fails.
        /// </summary>
        public event EventHandler<PackageDownloadStatus> PackageDownloadEvent;

        public void SendPackageDownloadEvent(PackageDownloadStatus status)
        {
            PackageDownloadEvent?.Invoke(this, status);
        }
    }
}
