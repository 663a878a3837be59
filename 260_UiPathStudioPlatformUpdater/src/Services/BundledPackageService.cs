/*
 * Loads the package list shipped next to the running assembly, once per target framework, and
 * answers lookups by package id. On first request for a framework, a map is built from a
 * comma-separated PackageInfo.txt in <assembly dir>/Platform/<framework moniker>. That map is then
 * kept in an instance dictionary and reused for every later call. GetPackageInfo reads the map
 * directly, while GetPackagesInfo delegates to PackageCacheService and passes this instance along.
 */
using System.IO.Abstractions;
using System.Reflection;
using NuGet.Versioning;
using UiPath.NuGet;
using UiPath.Shared;
using UiPath.Studio.App.Project;
using UiPath.Studio.Platform.Contracts.Updater.Interfaces;
using UiPath.Studio.Platform.Contracts.Updater.Models;

namespace UiPath.Studio.Platform.Updater.Services;

public sealed class BundledPackageService(IFileSystem fileSystem) : IBundledPackageService
{
    internal const string BundledPackageFolderName = "Platform";
    internal const string PackageInfoFileName = "PackageInfo.txt";
    private readonly IFileSystem _fileSystem = fileSystem;
    private readonly Dictionary<TargetFramework, Dictionary<string, PlatformPackageInfo>> _versionMap = new();

    public PlatformPackageInfo GetPackageInfo(string packageId, TargetFramework targetFramework)
    {
        // Returns null when the id is absent; the map itself is never null here, since
        // EnsureVersionMap always returns a dictionary.
        var versionMap = EnsureVersionMap(targetFramework);
        PlatformPackageInfo packageInfo = null;
        versionMap?.TryGetValue(packageId, out packageInfo);
        return packageInfo;
    }

    public IReadOnlyCollection<PlatformPackageInfo> GetPackagesInfo(TargetFramework targetFramework)
    {
        return PackageCacheService.GetPackagesInfoInternal(this, targetFramework);
    }

    private Dictionary<string, PlatformPackageInfo> EnsureVersionMap(TargetFramework targetFramework)
    {
        if (_versionMap.TryGetValue(targetFramework, out var versionMap))
        {
            return versionMap;
        }

        // The empty map is stored before the file is read, so a missing or malformed
        // PackageInfo.txt yields an empty or partial map that this instance keeps and never
        // re-reads.
        versionMap = [];
        _versionMap[targetFramework] = versionMap;

        var platformDir = GetPlatformDir(targetFramework);
        var packageInfoPath = Path.Combine(platformDir, PackageInfoFileName);
        if (!_fileSystem.File.Exists(packageInfoPath))
        {
            System.Diagnostics.Trace.TraceError("Missing " + packageInfoPath);
            return versionMap;
        }

        foreach (var line in _fileSystem.File.ReadAllLines(packageInfoPath))
        {
            //format: filename, id, version
            var parts = line.Split(',');
            // Lines without exactly three comma-separated fields, including blank lines, are
            // logged and skipped.
            if (parts.Length != 3)
            {
                System.Diagnostics.Trace.TraceError("Unexpected format in PackageInfo.txt: " + line);
                continue;
            }
            var filename = parts[0].Trim();
            if (string.IsNullOrEmpty(filename))
            {
                System.Diagnostics.Trace.TraceError("Filename is empty in PackageInfo.txt: " + line);
                continue;
            }
            var filePath = _fileSystem.Path.Combine(platformDir, filename);
            if (!_fileSystem.File.Exists(filePath))
            {
                System.Diagnostics.Trace.TraceError("Missing file in Platform: " + filePath);
                continue;
            }
            var packageId = parts[1].Trim();
            // When an id appears on several lines, only the first line's version is parsed and
            // kept, and later lines just add their file. Example: 'a.dll, Pkg, 1.0' then 'b.dll,
            // Pkg, 2.0' gives Pkg 1.0 with both files.
            if (!versionMap.TryGetValue(packageId, out var packageVersion))
            {
                if (!NuGetVersion.TryParse(parts[2].Trim(), out var version))
                {
                    System.Diagnostics.Trace.TraceError("Version cannot be parsed PackageInfo.txt: " + line);
                    continue;
                }
                packageVersion = new PlatformPackageInfo(version, packageId);
                versionMap[packageId] = packageVersion;
            }
            packageVersion.Files.Add(filePath);
        }

        return versionMap;
    }

    private static string GetPlatformDir(TargetFramework targetFramework)
    {
        return Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            BundledPackageFolderName,
            targetFramework.Moniker());
    }
}
