using System;
using System.Collections.Generic;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.CommonServices.Packaging.Interfaces;

namespace UiPath.Studio.Core.CommonServices.Packaging
{
    /// <summary>
    /// A project's package operations: they run under the project's name, install into its local data folder from the
    /// enabled feeds; every package but the project itself is external to it.
    /// </summary>
    public class ProjectPackageOperationBehavior : IPackageOperationBehavior
    {
        private readonly IProject _project;

        public ProjectPackageOperationBehavior(IProject project)
        {
            _project = project;
        }

        public string InstallCommandName => _project.DisplayName;

        public string CacheDirectory => _project.LocalDataDirectory;

        public Func<IEnumerable<IFeed>> GetFeeds => null;

        public IEnumerable<ProjectPackage> ReferencedPackages => _project.ReferencedPackages;

        public bool IsExternalPackage(ProjectPackage package) => !string.Equals(package.Id, _project.DisplayName, StringComparison.InvariantCultureIgnoreCase);

        public string FormatPackageName(ProjectPackage package) => IsExternalPackage(package) ? $"{package.Id} {package.Version}".TrimEnd() : package.Id;
    }
}
