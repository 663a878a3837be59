using System.Collections.Generic;
using System.Linq;

namespace UiPath.NuGet
{
    /// <summary>
    /// What an install put in place: the paths of the assemblies chosen for the framework, each package
    /// (id and installed version) under RootDestinationFolder/id/version, and whether every package went in.
    /// </summary>
    public readonly struct InstallPackagesResult
    {
        public InstallPackagesResult(IReadOnlyCollection<string> assemblies, IReadOnlyCollection<Package> packages, string rootDestinationFolder, bool success = true)
        {
            Assemblies = assemblies ?? new string[0];
            Packages = packages ?? new Package[0];
            RootDestinationFolder = rootDestinationFolder;
            Success = success;
        }

        public IReadOnlyCollection<string> Assemblies { get; }

        public IReadOnlyCollection<Package> Packages { get; }

        public string RootDestinationFolder { get; }

        public bool Success { get; }

        /// <summary>
        /// The same result without the given package (same id and version, ignoring case).
        /// </summary>
        public InstallPackagesResult ExcludingPackage(Package package) =>
            new InstallPackagesResult(Assemblies, Packages.Where(p => !p.Equals(package)).ToArray(), RootDestinationFolder, Success);

        /// <summary>
        /// The same result without its packages (its assemblies and folder stay).
        /// </summary>
        public InstallPackagesResult NoPackages() =>
            new InstallPackagesResult(Assemblies, null, RootDestinationFolder, Success);

        /// <summary>
        /// The same result with the given assemblies added to its own.
        /// </summary>
        public InstallPackagesResult IncludingAssemblies(IEnumerable<string> assemblies) =>
            new InstallPackagesResult(Assemblies.Union(assemblies).ToList(), Packages, RootDestinationFolder, Success);
    }
}
