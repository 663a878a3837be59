/*
 * Project tree node that lists the web services the project references; its location is the
 * Services folder under the project directory. Children are one factory-made item per entry in
 * IProject.ReferencedWebServices, sorted by the inherited Comparer and cached. A refresh first
 * makes the project reload its web services. Equality compares the two nodes' children pairwise in
 * order, which builds both child lists if they are not cached yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    public class WebServiceCollectionProjectItem : ProjectItemBase, IEquatable<WebServiceCollectionProjectItem>
    {
        private const string WebServiceCollectionImageUri = "ServiceCollectionIcon";

        private string _location;

        protected readonly IProjectItemFactory _factory;
        protected readonly IProject _project;

        public WebServiceCollectionProjectItem(IProjectItem parent, IExtendedFileSystem extendedFileSystem, IProjectItemFactory factory, IProject project) : base(parent)
        {
            _factory = factory;
            _project = project ?? throw new ArgumentNullException(nameof(project));
            _location = extendedFileSystem.Path.Combine(project.Directory, "Services");
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.WorkflowServiceRootCollection;

        /// <summary>
        /// This override gives refresh no default value. Calls through a variable of this type must
        /// pass it, while calls through the base type or interface, such as the Children property,
        /// use the default of false.
        /// </summary>
        public override IReadOnlyCollection<IProjectItem> GetChildren(bool refresh)
        {
            if (_children == null || refresh)
            {
                var children = new List<IProjectItem>();
                // Reloading happens only on refresh, so the first build uses whatever list the
                // project already holds.
                if (refresh)
                {
                    _project.ReloadWebServices();
                }
                foreach (IWebServiceReference web in _project.ReferencedWebServices)
                {
                    var item = _factory.CreateWebServiceProjectItem(this, web);
                    children.Add(item);
                }

                _children = children
                    .OrderBy(d => d, Comparer)
                    .ToList();
            }

            return _children;
        }

        public override string Location
        {
            get => _location;
            protected set => _location = value;
        }

        public override string IconUri => WebServiceCollectionImageUri;

        #region hashing methods
        public bool Equals(WebServiceCollectionProjectItem other)
        {
            // Counts are compared first, so nodes with 3 and 2 children are unequal without
            // comparing any items. A null other yields a null count and fails here.
            if (!(Children?.Count == other?.Children?.Count))
            {
                return false;
            }
            if (other == null)
            {
                return false;
            }

            // Zip pairs items by position, so the same services in a different order would compare
            // unequal. Under the default sort, that order is OrderNumber then name.
            return Children.Zip(other.Children, (l, r) => l.Equals(r)).All(i => i);
        }

        public override bool Equals(object obj)
        {
            return obj is WebServiceCollectionProjectItem serviceCollectionItem && Equals(serviceCollectionItem);
        }

        public override int GetHashCode()
        {
            return ($"{nameof(DependencyCollectionProjectItem)}@{_project.GetHashCode()}").GetHashCode();
        }
        #endregion
    }
}
