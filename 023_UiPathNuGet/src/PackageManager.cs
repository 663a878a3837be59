using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using UiPath.Studio.App.Project;

namespace UiPath.NuGet
{
    /// <summary>
    /// Installs packages and their dependencies from the command's sources: for each package the
    /// lowest version that its version or range allows, from the first source that has one, is
    /// extracted into DestinationFolder/id/version; the first version chosen for an id is kept. The
    /// install fails when a package is in no source; a source mapped to package ids serves only those.
    /// </summary>
    public sealed class PackageManager : IPackageManager
    {
        public async Task<InstallPackagesResult> InstallPackages(InstallPackageCommand command)
        {
            var result = await Install(command);
            return new InstallPackagesResult(result.AllPackages.SelectMany(p => p.Assemblies).ToList(), result.AllPackages.Select(p => p.Package).ToList(),
                command.DestinationFolder, result.Success);
        }

        /// <summary>
        /// The same install, with what it put in place per package, the requested packages among them, the packages new in
        /// the folder, the version each id resolved to and the conflicts of the packages' dependencies (cycles, requested
        /// packages that a dependency needs in a higher version, ranges that the installed version misses).
        /// </summary>
        public async Task<InstallResult> Install(InstallPackageCommand command)
        {
            var framework = NuGetFramework.Parse(command.TargetFramework.Moniker());
            var repositories = command.Sources.Select(source => Repository.Factory.GetCoreV3(source)).ToList();
            var result = new InstallResult();
            var dependencies = new Dictionary<string, IReadOnlyList<PackageDependency>>(StringComparer.OrdinalIgnoreCase);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var pending = new Queue<(string Id, VersionRange Range)>(command.Packages.Select(p => (p.Id, VersionRange.Parse(p.Version))));

            using (var cacheContext = new SourceCacheContext())
            {
                while (pending.Count > 0)
                {
                    var (id, range) = pending.Dequeue();
                    if (!seen.Add(id))
                    {
                        continue;
                    }

                    var packageDependencies = await Install(command, repositories, cacheContext, framework, id, range, result);
                    result.Success &= packageDependencies != null;
                    foreach (var dependency in packageDependencies ?? new List<PackageDependency>())
                    {
                        pending.Enqueue((dependency.Id, dependency.VersionRange));
                    }

                    if (packageDependencies != null)
                    {
                        dependencies[id] = packageDependencies;
                    }
                }
            }

            var versions = result.AllPackages.ToDictionary(p => p.Package.Id, p => NuGetVersion.Parse(p.Package.Version), StringComparer.OrdinalIgnoreCase);
            var roots = new HashSet<string>(command.Packages.Select(p => p.Id), StringComparer.OrdinalIgnoreCase);
            result.ResolvedDependencies = versions.ToDictionary(v => v.Key, v => v.Value.ToNormalizedString(), StringComparer.OrdinalIgnoreCase);
            result.Packages = result.AllPackages.Where(p => roots.Contains(p.Package.Id)).ToList();
            result.Conflicts = Conflicts(result.AllPackages, dependencies, versions, roots);
            return result;
        }

        private static List<InstallConflict> Conflicts(List<PackageAssemblies> installed, Dictionary<string, IReadOnlyList<PackageDependency>> dependencies,
            Dictionary<string, NuGetVersion> versions, HashSet<string> roots)
        {
            var conflicts = new List<InstallConflict>();
            Package Installed(string id) => installed.First(p => string.Equals(p.Package.Id, id, StringComparison.OrdinalIgnoreCase)).Package;
            IEnumerable<PackageDependency> Dependencies(string id) =>
                dependencies.TryGetValue(id, out var found) ? found.Where(d => versions.ContainsKey(d.Id)) : Enumerable.Empty<PackageDependency>();

            foreach (var package in installed)
            {
                foreach (var dependency in Dependencies(package.Package.Id).Where(d => !d.VersionRange.Satisfies(versions[d.Id])))
                {
                    var needed = dependency.VersionRange.MinVersion;
                    var downgrade = roots.Contains(dependency.Id) && needed != null && versions[dependency.Id] < needed;
                    conflicts.Add(new InstallConflict
                    {
                        CausingPackage = Installed(dependency.Id),
                        AffectedPackages = downgrade
                            ? new List<Package> { package.Package, new Package(Installed(dependency.Id).Id, needed.ToNormalizedString()) }
                            : new List<Package> { package.Package },
                        IsDowngrade = downgrade,
                        IsConflict = !downgrade,
                    });
                }
            }

            // A depth-first walk: a dependency that is still on the walked path closes a cycle.
            var path = new List<string>();
            var done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            void Walk(string id)
            {
                path.Add(id);
                foreach (var dependency in Dependencies(id))
                {
                    var start = path.FindIndex(p => string.Equals(p, dependency.Id, StringComparison.OrdinalIgnoreCase));
                    if (start >= 0)
                    {
                        var cycle = path.Skip(start).Select(Installed).ToList();
                        conflicts.Add(new InstallConflict { CausingPackage = cycle[0], AffectedPackages = cycle, IsCycle = true });
                    }
                    else if (!done.Contains(dependency.Id))
                    {
                        Walk(dependency.Id);
                    }
                }

                path.RemoveAt(path.Count - 1);
                done.Add(id);
            }

            foreach (var package in installed.Where(p => !done.Contains(p.Package.Id)))
            {
                Walk(package.Package.Id);
            }

            return conflicts;
        }

        private static async Task<List<PackageDependency>> Install(InstallPackageCommand command, IEnumerable<SourceRepository> repositories,
            SourceCacheContext cacheContext, NuGetFramework framework, string id, VersionRange range, InstallResult result)
        {
            foreach (var repository in repositories.Where(r => command.SourceServes(r.PackageSource, id)))
            {
                try
                {
                    var resource = await repository.GetResourceAsync<FindPackageByIdResource>(CancellationToken.None);
                    var versions = await resource.GetAllVersionsAsync(id, cacheContext, command.Logger, CancellationToken.None);
                    var version = range.FindBestMatch(versions);
                    if (version == null)
                    {
                        continue;
                    }

                    using (var stream = new MemoryStream())
                    {
                        if (!await resource.CopyNupkgToStreamAsync(id, version, stream, cacheContext, command.Logger, CancellationToken.None))
                        {
                            continue;
                        }

                        stream.Position = 0;
                        using (var reader = new PackageArchiveReader(stream))
                        {
                            var identity = reader.GetIdentity();
                            var package = new Package(identity.Id, identity.Version.ToNormalizedString());
                            var folder = InstallPackageCommand.GetPackageFolder(package, command.DestinationFolder);
                            if (!Directory.Exists(folder))
                            {
                                result.NewPackages.Add(package);
                            }

                            reader.CopyFiles(folder, reader.GetFiles(), ExtractFile, command.Logger, CancellationToken.None);
                            var nupkg = InstallPackageCommand.GetNupkgFileName(folder, package.Id, package.Version);
                            var bytes = stream.ToArray();
                            File.WriteAllBytes(nupkg, bytes);
                            using (var sha512 = System.Security.Cryptography.SHA512.Create())
                            {
                                File.WriteAllText(nupkg + ".sha512", Convert.ToBase64String(sha512.ComputeHash(bytes)));
                            }

                            var libGroups = reader.GetLibItems().ToList();
                            var nearestLib = new FrameworkReducer().GetNearest(framework, libGroups.Select(g => g.TargetFramework));
                            result.AllPackages.Add(new PackageAssemblies
                            {
                                Package = package,
                                Path = folder,
                                Assemblies = libGroups.Where(g => !command.ContentOnly && g.TargetFramework.Equals(nearestLib))
                                    .SelectMany(g => g.Items)
                                    .Where(item => item.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                                    .Select(item => Path.Combine(folder, item.Replace('/', Path.DirectorySeparatorChar)))
                                    .ToList(),
                            });
                            command.Logger.LogInformation($"{command.ProjectName}: installed {identity} from {repository.PackageSource.Source}");

                            var dependencyGroups = reader.GetPackageDependencies().ToList();
                            var nearestDependencies = new FrameworkReducer().GetNearest(framework, dependencyGroups.Select(g => g.TargetFramework));
                            return dependencyGroups.Where(g => g.TargetFramework.Equals(nearestDependencies)).SelectMany(g => g.Packages).ToList();
                        }
                    }
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    command.Logger.LogWarning($"{command.ProjectName}: {id} from {repository.PackageSource.Source}: {ex.Message}");
                }
            }

            command.Logger.LogWarning($"{command.ProjectName}: no source has {id} {range}");
            return null;
        }

        private static string ExtractFile(string sourceFile, string targetPath, Stream fileStream)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            using (var target = File.Create(targetPath))
            {
                fileStream.CopyTo(target);
            }

            return targetPath;
        }
    }
}
