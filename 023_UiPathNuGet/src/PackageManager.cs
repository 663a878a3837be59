using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Packaging;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using UiPath.Shared;

namespace UiPath.NuGet
{
    public readonly struct InstallPackagesResult
    {
        public InstallPackagesResult(IReadOnlyCollection<string> assemblies, IReadOnlyCollection<Package> packages, string rootDestinationFolder, bool success)
        {
            Assemblies = assemblies ?? Array.Empty<string>();
            Packages = packages ?? Array.Empty<Package>();
            RootDestinationFolder = rootDestinationFolder;
            Success = success;
        }

        public IReadOnlyCollection<string> Assemblies { get; }
        public IReadOnlyCollection<Package> Packages { get; }
        public string RootDestinationFolder { get; }
        public bool Success { get; }

        /// <summary>The same result with the given assemblies added to its own.</summary>
        public InstallPackagesResult IncludingAssemblies(IEnumerable<string> assemblies) =>
            new InstallPackagesResult(Assemblies.Union(assemblies).ToList(), Packages, RootDestinationFolder, Success);
    }

    public static class UiPathUtils
    {
        /// <summary>Installs a project's packages from the given feeds into the project's packages folder.</summary>
        public class ConfigurationInstallPackageCommand : InstallPackageCommand
        {
            public ConfigurationInstallPackageCommand(TargetFramework? targetFramework, string projectName, string projectFolder, IEnumerable<PackageSource> sources, IEnumerable<Package> packages, bool includeDependencies)
            {
                TargetFramework = targetFramework ?? UiPath.Shared.TargetFramework.Legacy;
                ProjectName = projectName;
                ProjectFolder = projectFolder;
                Sources = sources?.ToList() ?? new List<PackageSource>();
                Packages = packages?.ToList() ?? new List<Package>();
                IncludeDependencies = includeDependencies;
            }

            public TargetFramework TargetFramework { get; }
            public string ProjectName { get; }
            public string ProjectFolder { get; }
            public IReadOnlyCollection<PackageSource> Sources { get; }
            public IReadOnlyCollection<Package> Packages { get; }
            public bool IncludeDependencies { get; }
            public CancellationToken CancellationToken { get; set; }
        }
    }

    public interface IPackageManager
    {
        Task<InstallPackagesResult> InstallPackages(InstallPackageCommand command);
    }

    /// <summary>
    /// Finds each package (and, when asked, its dependencies at their lowest allowed version) in the
    /// command's feeds, local folders first, then the others in order, and extracts it under "packages" in the project folder. The result
    /// lists the packages found and the assemblies of their lib folders; it fails when one is missing.
    /// </summary>
    public class PackageManager : IPackageManager
    {
        public async Task<InstallPackagesResult> InstallPackages(InstallPackageCommand command)
        {
            var install = (UiPathUtils.ConfigurationInstallPackageCommand)command;
            var root = Path.Combine(install.ProjectFolder, "packages");
            var installed = new List<Package>();
            var assemblies = new List<string>();
            var success = true;
            var pending = new Queue<Package>(install.Packages);
            using (var cache = new SourceCacheContext())
            {
                while (pending.Count > 0)
                {
                    var package = pending.Dequeue();
                    if (installed.Any(p => string.Equals(p.Id, package.Id, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    var folder = await DownloadAsync(install, package, root, cache);
                    if (folder == null)
                    {
                        success = false;
                        continue;
                    }
                    // The version found, as the folder names it (a range such as "[1.0.0]" resolves to "1.0.0").
                    installed.Add(new Package(package.Id, Path.GetFileName(folder)));
                    using (var reader = new PackageFolderReader(folder))
                    {
                        assemblies.AddRange(reader.GetFiles("lib").Where(f => f.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)).Select(f => Path.Combine(folder, f)));
                        if (install.IncludeDependencies)
                            foreach (var dependency in reader.GetPackageDependencies().SelectMany(g => g.Packages))
                                pending.Enqueue(new Package(dependency.Id, dependency.VersionRange.MinVersion?.ToNormalizedString()));
                    }
                }
            }
            return new InstallPackagesResult(assemblies, installed, root, success);
        }

        private static async Task<string> DownloadAsync(UiPathUtils.ConfigurationInstallPackageCommand install, Package package, string root, SourceCacheContext cache)
        {
            if (package.Version == null || !NuGetVersion.TryParse(package.Version.Trim('[', ']', '(', ')').Split(',')[0], out var version))
                return null;
            var folder = Path.Combine(root, package.Id.ToLowerInvariant(), version.ToNormalizedString());
            foreach (var source in install.Sources.OrderBy(s => !s.IsLocal))
            {
                install.CancellationToken.ThrowIfCancellationRequested();
                try
                {
                    var finder = await Repository.Factory.GetCoreV3(source).GetResourceAsync<FindPackageByIdResource>(install.CancellationToken);
                    using (var stream = new MemoryStream())
                    {
                        if (!await finder.CopyNupkgToStreamAsync(package.Id, version, stream, cache, install.Logger ?? NullLogger.Instance, install.CancellationToken))
                            continue;
                        stream.Position = 0;
                        Directory.CreateDirectory(folder);
                        using (var reader = new PackageArchiveReader(stream))
                            foreach (var file in reader.GetFiles())
                                reader.ExtractFile(file, Path.Combine(folder, file), install.Logger ?? NullLogger.Instance);
                        return folder;
                    }
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    System.Diagnostics.Trace.TraceWarning($"Package {package} not found in {source.Source}: {e.Message}");
                }
            }
            return null;
        }
    }
}
