using System.Collections.Generic;

namespace UiPath.NuGet
{
    /// <summary>
    /// What an install put in place: each package (id and installed version), under
    /// RootDestinationFolder/id/version, and the paths of the assemblies chosen for the framework.
    /// </summary>
    public sealed class InstallPackagesResult
    {
        public InstallPackagesResult(string rootDestinationFolder, IReadOnlyCollection<Package> packages, IReadOnlyCollection<string> assemblies)
        {
            RootDestinationFolder = rootDestinationFolder;
            Packages = packages;
            Assemblies = assemblies;
        }

        public string RootDestinationFolder { get; }

        public IReadOnlyCollection<Package> Packages { get; }

        public IReadOnlyCollection<string> Assemblies { get; }
    }
}
