using System.Collections.Generic;
using System.Linq;

namespace UiPath.NuGet
{
    /// <summary>
    /// What an install of packages did: whether every package went in, and the packages installed.
    /// </summary>
    public class InstallPackagesResult
    {
        public InstallPackagesResult(bool success, IReadOnlyCollection<Package> packages)
        {
            Success = success;
            Packages = packages ?? new Package[0];
        }

        public bool Success { get; }

        public IReadOnlyCollection<Package> Packages { get; }

        /// <summary>
        /// The same result without the given package (same id and version, ignoring case).
        /// </summary>
        public InstallPackagesResult ExcludingPackage(Package package) =>
            new InstallPackagesResult(Success, Packages.Where(p => !p.Equals(package)).ToArray());
    }
}
