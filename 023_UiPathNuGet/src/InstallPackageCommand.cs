using System;
using NuGet.Common;

namespace UiPath.NuGet
{
    /// <summary>
    /// A request to install packages: the log its steps write to and the download events its
    /// caller follows.
    /// </summary>
    public class InstallPackageCommand
    {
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
