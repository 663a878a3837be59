/*
 * Builds a package dependency tree for the current workflow project and flattens it into an
 * IPC-ready form. GetDependencies starts from the children of the project's Dependencies node and
 * walks each item's children recursively. It looks each item up by name in the project's
 * AllPackages and caches every package's child list in a per-call context, so a package reached
 * from several parents is expanded only once. WrapDependenciesForIpc turns that tree into one map
 * from package id to its direct dependency ids, plus the list of top-level ids.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Project;
using UiPath.Studio.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal class PackageDependencyIpcUtils
    {
        private readonly IWorkflowProjectModel _workflowProjectModel;

        /// <summary>
        /// The model is kept and read again on every call, so results follow the project's current
        /// state rather than a snapshot.
        /// </summary>
        public PackageDependencyIpcUtils(IWorkflowProjectModel workflowProjectModel)
        {
            _workflowProjectModel = workflowProjectModel;
        }

        public IReadOnlyCollection<ParentDependency> GetDependencies()
        {
            // A null Root or a project with no Dependencies node yields an empty sequence, which
            // gives an empty result.
            var dependencies = _workflowProjectModel.Root?
                                        .GetChildren()
                                        .Where(p => p.ProjectItemType == ProjectItemType.Dependencies)
                                        .SelectMany(c => c.GetChildren()) ?? Array.Empty<IProjectItem>();
            // A fresh context per call means the memoized children never outlive one
            // GetDependencies call.
            var context = new GetDependenciesContext(_workflowProjectModel);

            return GetDependenciesRecursive(dependencies, context).AsReadOnly();
        }

        private List<ParentDependency> GetDependenciesRecursive(IEnumerable<IProjectItem>? projectItems, GetDependenciesContext context)
        {
            var result = new List<ParentDependency>();

            if (projectItems is null)
                return result;

            foreach (var dependencyProjectItem in projectItems)
            {
                // Items that match no package id are left out together with their whole subtree,
                // so the tree holds only resolved packages.
                if (!context.ProjectPackages.TryGetValue(dependencyProjectItem.Name, out var projectPackage))
                {
                    System.Diagnostics.Trace.TraceWarning($"GetDependencies: package {dependencyProjectItem.Name} is not available (restore most likely failed).");
                    continue;
                }
                var parentDependency = new ParentDependency { Package = projectPackage };

                // Memoized by name: if A and B both depend on C, C's children are built once while
                // under A and the same list instance is reused under B.
                if (!context.DependencyMap.TryGetValue(dependencyProjectItem.Name, out var childrenDependencies))
                {
                    childrenDependencies = GetDependenciesRecursive(dependencyProjectItem.GetChildren(), context);
                    context.DependencyMap[dependencyProjectItem.Name] = childrenDependencies;
                }
                parentDependency.PackageDependencies = childrenDependencies;
                result.Add(parentDependency);
            }

            return result;
        }

        private class GetDependenciesContext
        {
            public Dictionary<string, List<ParentDependency>> DependencyMap
            {
                get;
            } = new Dictionary<string, List<ParentDependency>>();

            public GetDependenciesContext(IWorkflowProjectModel project)
            {
                // ToDictionary throws if two packages share an Id, so AllPackages must hold unique
                // ids.
                ProjectPackages = project.AllPackages.ToDictionary(p => p.Id);
            }

            public Dictionary<string, ProjectPackage> ProjectPackages { get; }
        }

        public IpcProjectDependencies WrapDependenciesForIpc()
        {
            var dependencies = GetDependencies();

            // Packages lists every project package, including ones that did not appear in the
            // tree.
            var result = new IpcProjectDependencies { Packages = _workflowProjectModel.AllPackages.ToList() };
            // The cache is keyed by package id and mirrors GetDependenciesContext, so each shared
            // package's children are converted only once.
            var cache = new Dictionary<string, IReadOnlyCollection<IpcPackageDependencies>>();

            IpcPackageDependencies ConvertParentDependency(ParentDependency dependency)
            {
                var package = dependency.Package?.Id;
                var ipcPackageDependencies = new IpcPackageDependencies { Package = package };
                // Each visit overwrites the entry for the same id, so the map ends up with one
                // entry per package.
                result.DependencyMap[package] = ipcPackageDependencies;
                if (!cache.TryGetValue(package, out var ipcPackageDependenciesList))
                {
                    ipcPackageDependenciesList = dependency.PackageDependencies?.Select(ConvertParentDependency).ToList();
                    cache[package] = ipcPackageDependenciesList;
                }
                // Only the ids of direct children are stored; deeper levels are reached through
                // DependencyMap lookups.
                ipcPackageDependencies.Dependencies = ipcPackageDependenciesList.Select(p => p.Package).ToList();
                return ipcPackageDependencies;
            }

            var ipcDepsList = dependencies.Select(ConvertParentDependency).ToList();
            // The top-level ids come from the Dependencies node's direct children in their
            // original order.
            result.Dependencies = ipcDepsList.Select(d => d.Package).ToList();

            return result;
        }
    }
}
