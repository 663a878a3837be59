/*
 * Serializable record of a package with its child dependencies and its own package dependencies,
 * which can nest to any depth. Both collections start as empty lists, not null.
 */
using UiPath.Studio.Contracts.Packaging;
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    [Serializable]
    public class ParentDependency
    {
        public ProjectPackage Package { get; set; }

        public IReadOnlyCollection<ChildDependency> ChildDependencies { get; set; } = new List<ChildDependency>();

        public IReadOnlyCollection<ParentDependency> PackageDependencies { get; set; } = new List<ParentDependency>();
    }
}
