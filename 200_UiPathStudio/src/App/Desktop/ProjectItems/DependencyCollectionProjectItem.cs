/*
 * Project tree node that groups the project's package dependencies. Its children are built lazily
 * from IProject.ReferencedPackages, one factory-made DependencyProjectItem per package. They are
 * sorted by the inherited Comparer and cached in _children until a refresh is requested. Two such
 * nodes are equal only when they wrap the same IProject instance, and the hash is derived from
 * that project's hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    public class DependencyCollectionProjectItem : ProjectItemBase, IEquatable<DependencyCollectionProjectItem>
    {
        private const string ReferenceCollectionImageUri = "ProjectDependenciesNode";

        protected readonly IProjectItemFactory _factory;
        protected readonly IProject _project;

        public DependencyCollectionProjectItem(
            IProjectItemFactory factory,
            IProjectItem parent,
            IProject project)
            : base(parent)
        {
            _factory = factory;
            // A null project is rejected here because GetChildren and GetHashCode dereference it.
            // A null factory is stored as given.
            _project = project ?? throw new ArgumentNullException(nameof(project));
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.ReferenceRootCollection;

        public override IReadOnlyCollection<IProjectItem> GetChildren(bool refresh = false)
        {
            if (_children == null || refresh)
            {
                List<IProjectItem> items = new List<IProjectItem>();

                foreach (ProjectPackage package in _project.ReferencedPackages)
                {
                    DependencyProjectItem dependencyItem = _factory.CreateDependencyProjectItem(this, package);
                    items.Add(dependencyItem);
                }

                // With the default comparer, items sort by OrderNumber first and then by name,
                // ignoring case under the current culture.
                _children = items
                    .OrderBy(d => d, Comparer)
                    .ToList();
            }

            return _children;
        }

        public override string IconUri => ReferenceCollectionImageUri;

        #region hashing methods

        public bool Equals(DependencyCollectionProjectItem other)
        {
            return ReferenceEquals(_project, other?._project);
        }

        public override bool Equals(object obj)
        {
            return obj is DependencyCollectionProjectItem dependencyCollection && Equals(dependencyCollection);
        }

        public override int GetHashCode()
        {
            // The type-name prefix keeps this hash from being the project's own hash code.
            return ($"{nameof(DependencyCollectionProjectItem)}@{_project.GetHashCode()}").GetHashCode();
        }

        #endregion
    }
}
