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
            var framework = NuGetFramework.Parse(command.TargetFramework.Moniker());
            var repositories = command.Sources.Select(source => Repository.Factory.GetCoreV3(source)).ToList();
            var packages = new List<Package>();
            var assemblies = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var success = true;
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

                    var dependencies = await Install(command, repositories, cacheContext, framework, id, range, packages, assemblies);
                    success &= dependencies != null;
                    foreach (var dependency in dependencies ?? Enumerable.Empty<PackageDependency>())
                    {
                        pending.Enqueue((dependency.Id, dependency.VersionRange));
                    }
                }
            }

            return new InstallPackagesResult(assemblies, packages, command.DestinationFolder, success);
        }

        private static async Task<IEnumerable<PackageDependency>> Install(InstallPackageCommand command, IEnumerable<SourceRepository> repositories,
            SourceCacheContext cacheContext, NuGetFramework framework, string id, VersionRange range, List<Package> packages, List<string> assemblies)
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
                            assemblies.AddRange(libGroups.Where(g => !command.ContentOnly && g.TargetFramework.Equals(nearestLib))
                                .SelectMany(g => g.Items)
                                .Where(item => item.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                                .Select(item => Path.Combine(folder, item.Replace('/', Path.DirectorySeparatorChar))));
                            packages.Add(package);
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
