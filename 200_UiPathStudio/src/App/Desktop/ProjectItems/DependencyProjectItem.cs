using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// NOTES:
    /// minimum required version of the dependency can be read but not changed by user
    /// </summary>
    public class DependencyProjectItem : ProjectItemBase, IEquatable<DependencyProjectItem>
    {
        #region const
        private const string ValidDependencyIconImageUri = "DependencyIcon";

        //in case the package name is not found
        private const string InvalidDependencyIconImageUri = "BrokenDependencyIcon";

        //in case the package name was found, but the max version requirement is not satisfied
        private const string UnresolvedDependecyRangeIconImageUri = "UnresolvedDependencyIcon";

        //in case the package name and a version was found but on import a different version with which the entire project is compatible was resolved
        private const string OtherVersionResolvedDependencyImageUri = "OtherVersionResolvedDependencyIcon";
        #endregion const

        protected readonly IProjectItemFactory _factory;
        protected readonly IPackageDependenciesService _packageDependenciesService;
        private readonly string _minRequiredVersion;

        /// <summary>
        /// create a project dependency node, with the chosen version resolved and optionally some dependencies of its own
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="parent"></param>
        /// <param name="projectPackage"></param>
        public DependencyProjectItem(
            IProjectItemFactory factory,
            IProjectItem parent,
            IPackageDependenciesService packageDependenciesService,
            ProjectPackage projectPackage)
            : base(parent)
        {
            _factory = factory;
            _packageDependenciesService = packageDependenciesService;
            Name = projectPackage.Id;
            VersionRange = _packageDependenciesService.GetVersionRange(projectPackage.Version, projectPackage.RuntimeBehavior);
            IsValid = projectPackage.IsValid;

            // An invalid package is never looked up, so it stays unresolved with a null
            // ResolvedVersion.
            if (IsValid && _packageDependenciesService.TryGetResolvedVersion(projectPackage.Id, out string resolvedVersion))
            {
                IsResolved = true;
                ResolvedVersion = resolvedVersion;
                // The minimum version is recorded only when resolution succeeds. IconUri compares
                // it with the resolved version.
                _minRequiredVersion = projectPackage.Version;
            }
        }

        /// <summary>
        /// Create a utility recommended dependency item (e.g. UiPath.Excel.Activities as a recommendation for UiPath.System.Activities)
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="parent"></param>
        /// <param name="packageDependenciesService"></param>
        /// <param name="packageId"></param>
        /// <param name="versionRange"></param>
        /// <param name="minVersion"></param>
        /// <param name="isResolved"></param>
        /// <param name="resolvedVersion"></param>
        public DependencyProjectItem(
            IProjectItemFactory factory,
            IProjectItem parent,
            IPackageDependenciesService packageDependenciesService,
            string packageId,
            string versionRange,
            string minVersion,
            bool isResolved,
            string resolvedVersion)
            : base(parent)
        {
            _factory = factory;
            _packageDependenciesService = packageDependenciesService;
            Name = packageId;
            VersionRange = versionRange;
            // Items built from this constructor are always valid. Only their resolution state
            // varies.
            IsValid = true;
            IsResolved = isResolved;
            ResolvedVersion = resolvedVersion;
            _minRequiredVersion = minVersion;
        }

        #region methods
        /// <summary>
        /// Sub-dependencies are listed only for a resolved package, at its resolved version. An
        /// unresolved package has no children.
        /// </summary>
        public override IReadOnlyCollection<IProjectItem> GetChildren(bool refresh = false)
        {
            if (_children == null || refresh)
            {
                List<IProjectItem> items = new List<IProjectItem>();

                if (IsResolved)
                {
                    IEnumerable<PackageDependencyState> packageDepencenies = _packageDependenciesService.GetPackageDepenciesState(Name, ResolvedVersion);
                    // Each sub-dependency counts as resolved only when its state is Resolved.
                    // Every other state is shown as unresolved.
                    items.AddRange(packageDepencenies.Select(dep => _factory.CreateDependencyProjectItem(
                        this,
                        dep.Id,
                        dep.VersionRange,
                        dep.MinVersion,
                        dep.State == UiPath.Studio.Contracts.Interfaces.PackageDependencyResolvedState.Resolved,
                        dep.ResolvedVersion)));
                }

                _children = items;
            }

            return _children;
        }
        #endregion methods

        #region properties
        public override ProjectItemType ProjectItemType => ProjectItemType.Dependency;

        /// <summary>
        /// Checks run in order of severity: invalid first, then unresolved, then resolved to a
        /// version other than the recorded minimum. For example, minimum "1.0.0" resolved as
        /// "1.2.0" gets the other-version icon.
        /// </summary>
        public override string IconUri
        {
            get
            {
                if (!IsValid)
                {
                    return InvalidDependencyIconImageUri;
                }
                else if (!IsResolved)
                {
                    return UnresolvedDependecyRangeIconImageUri;
                }
                else if (ResolvedVersion != _minRequiredVersion)
                {
                    return OtherVersionResolvedDependencyImageUri;
                }
                return ValidDependencyIconImageUri;
            }
        }

        /// <summary>
        /// indicates whether given depency was resolved or not
        /// </summary>
        public bool IsResolved { get; }

        /// <summary>
        /// indicates the resolved version of the dependency, in case it was resolved, null otherwise
        /// </summary>
        public string ResolvedVersion { get; }

        public string VersionRange { get; }
        #endregion properties

        #region hashing methods
        public override bool Equals(object obj)
        {
            return obj is DependencyProjectItem dependency && Equals(dependency);
        }

        /// <summary>
        /// Equality and hash use the same five fields. The minimum version is left out of both.
        /// </summary>
        public bool Equals(DependencyProjectItem other)
        {
            return (Name, VersionRange, IsValid, IsResolved, ResolvedVersion)
                == (other.Name, other.VersionRange, other.IsValid, other.IsResolved, other.ResolvedVersion);
        }

        public override int GetHashCode()
        {
            return (Name, VersionRange, IsValid, IsResolved, ResolvedVersion).GetHashCode();
        }
        #endregion hashing methods
    }
}
