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
        /// The same request with the sources given by their addresses or folders.
        /// </summary>
        public InstallPackageCommand(TargetFramework targetFramework, string projectName, string destinationFolder,
            IEnumerable<string> sources, IEnumerable<Package> packages)
            : this(targetFramework, projectName, destinationFolder, sources.Select(source => new PackageSource(source)), packages)
        {
        }

        /// <summary>
        /// The folder packages are installed into: NuGet's global packages folder (NUGET_PACKAGES
        /// when set, else the user's .nuget/packages).
        /// </summary>
        public static string DefaultPackagesFolder { get; } = SettingsUtility.GetGlobalPackagesFolder(NullSettings.Instance);

        public TargetFramework TargetFramework { get; }

        public string ProjectName { get; }

        public string DestinationFolder { get; set; }

        public IReadOnlyList<PackageSource> Sources { get; } = Array.Empty<PackageSource>();

        public IReadOnlyList<Package> Packages { get; } = Array.Empty<Package>();

        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// No assemblies are taken from the packages: only their files are extracted.
        /// </summary>
        public bool ContentOnly { get; set; }

        /// <summary>
        /// Sources (by name) that serve only the package ids mapped to them; other sources serve any id.
        /// </summary>
        public IDictionary<string, List<string>> SourceMappings { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public void AddSourceMapping(string sourceName, IEnumerable<string> packageIds)
        {
            if (!SourceMappings.TryGetValue(sourceName, out var ids))
            {
                SourceMappings[sourceName] = ids = new List<string>();
            }

            ids.AddRange(packageIds);
        }

        /// <summary>
        /// Whether the source may serve the package id, after the source mappings.
        /// </summary>
        public bool SourceServes(PackageSource source, string packageId) =>
            !SourceMappings.TryGetValue(source.Name, out var ids) || ids.Contains(packageId, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The folder a package is installed into: root/id/version.
        /// </summary>
        public static string GetPackageFolder(Package package, string rootFolder) =>
            System.IO.Path.Combine(rootFolder, package.Id, package.Version);

        /// <summary>
        /// The package file kept in its folder: id.version.nupkg, lower case.
        /// </summary>
        public static string GetNupkgFileName(string packageFolder, string id, string version) =>
            System.IO.Path.Combine(packageFolder, $"{id}.{version}.nupkg".ToLowerInvariant());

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
