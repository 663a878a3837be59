using System;
using System.Collections.Generic;
using System.Linq;
using NuGet.Common;
using NuGet.Configuration;
using UiPath.Shared;

namespace UiPath.NuGet
{
    /// <summary>
    /// A request to install packages: the log its steps write to and the download events its
    /// caller follows.
    /// </summary>
    public class InstallPackageCommand
    {
        public InstallPackageCommand()
        {
        }

        /// <summary>
        /// Install the packages, with their dependencies for the target framework, from the sources
        /// into the destination folder; the project name tells whom the install is for.
        /// </summary>
        public InstallPackageCommand(TargetFramework targetFramework, string projectName, string destinationFolder,
            IEnumerable<PackageSource> sources, IEnumerable<Package> packages)
        {
            TargetFramework = targetFramework;
            ProjectName = projectName;
            DestinationFolder = destinationFolder;
            Sources = sources.ToList();
            Packages = packages.ToList();
        }

        /// <summary>
        /// The folder packages are installed into: NuGet's global packages folder (NUGET_PACKAGES
        /// when set, else the user's .nuget/packages).
        /// </summary>
        public static string DefaultPackagesFolder { get; } = SettingsUtility.GetGlobalPackagesFolder(NullSettings.Instance);

        public TargetFramework TargetFramework { get; }

        public string ProjectName { get; }

        public string DestinationFolder { get; }

        public IReadOnlyList<PackageSource> Sources { get; } = Array.Empty<PackageSource>();

        public IReadOnlyList<Package> Packages { get; } = Array.Empty<Package>();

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
