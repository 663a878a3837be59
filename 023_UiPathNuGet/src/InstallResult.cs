using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UiPath.NuGet
{
    /// <summary>
    /// A package that an install put in place: its id and version, its assemblies for the framework and its folder.
    /// </summary>
    public class PackageAssemblies
    {
        public Package Package { get; set; }

        public IEnumerable<string> Assemblies { get; set; } = new string[0];

        public string Path { get; set; }
    }

    /// <summary>
    /// A dependency that an install could not honour: a cycle (each affected package depends on the next, the last on the
    /// first); a downgrade (a requested package that another one needs in a higher version: the affected packages are that
    /// one and the version it needs); or a conflict (a dependency whose range misses the installed version: the affected
    /// package is the one that depends on it).
    /// </summary>
    public class InstallConflict
    {
        public Package CausingPackage { get; set; }

        public List<Package> AffectedPackages { get; set; } = new List<Package>();

        public bool IsCycle { get; set; }

        public bool IsDowngrade { get; set; }

        public bool IsConflict { get; set; }
    }

    /// <summary>
    /// What an install put in place: the requested packages, every package with the dependencies, the packages that were
    /// not in the folder before, the version each package id resolved to, and the conflicts met. Success is false when a
    /// package could not be installed.
    /// </summary>
    public class InstallResult
    {
        public List<PackageAssemblies> Packages { get; set; } = new List<PackageAssemblies>();

        public List<PackageAssemblies> AllPackages { get; set; } = new List<PackageAssemblies>();

        public List<Package> NewPackages { get; set; } = new List<Package>();

        public Dictionary<string, string> ResolvedDependencies { get; set; } = new Dictionary<string, string>();

        public List<InstallConflict> Conflicts { get; set; } = new List<InstallConflict>();

        public bool Success { get; set; } = true;
    }

    /// <summary>
    /// The record that an install keeps in its destination folder: every package it put there and the version each
    /// package id resolved to.
    /// </summary>
    public class InstallLockFile
    {
        public const string FileName = "packages.lock.json";

        public List<PackageAssemblies> Packages { get; set; } = new List<PackageAssemblies>();

        public Dictionary<string, string> Resolved { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, string> GetResolvedDependencies() => Resolved;

        public List<PackageAssemblies> GetAllInstalledPackages() => Packages;

        public static void Write(InstallPackageCommand command, InstallResult result)
        {
            Directory.CreateDirectory(command.DestinationFolder);
            File.WriteAllText(System.IO.Path.Combine(command.DestinationFolder, FileName),
                JsonConvert.SerializeObject(new InstallLockFile { Packages = result.AllPackages, Resolved = result.ResolvedDependencies }));
        }
    }

    public static class InstallLockFileExtensions
    {
        /// <summary>The record of the last install into the command's folder; an empty one when there is none.</summary>
        public static InstallLockFile GetLockFile(this InstallPackageCommand command)
        {
            var path = System.IO.Path.Combine(command.DestinationFolder, InstallLockFile.FileName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<InstallLockFile>(File.ReadAllText(path)) : new InstallLockFile();
        }
    }
}
