using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    /// <summary>
    /// A project's package dependency tree, flattened for another process: the packages, the ids of the
    /// top-level ones, and each package's entry (its children's ids) keyed by package id.
    /// </summary>
    [Serializable]
    public sealed class IpcProjectDependencies
    {
        public List<ProjectPackage> Packages { get; set; }
        public List<string> Dependencies { get; set; }
        public Dictionary<string, IpcPackageDependencies> DependencyMap { get; set; } = new Dictionary<string, IpcPackageDependencies>();
    }

    /// <summary>
    /// One package of the flattened tree: its id and the ids of the packages that it depends on.
    /// </summary>
    [Serializable]
    public sealed class IpcPackageDependencies
    {
        public string Package { get; set; }
        public List<string> Dependencies { get; set; }
    }
}
