using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Core.CommonServices
{
    /// <summary>
    /// The base of the studio's project services: the package operations tell it that the open project's dependencies
    /// changed without a reload, and it raises its DependenciesChanged.
    /// </summary>
    public abstract class ProjectServiceBase
    {
        public event EventHandler DependenciesChanged;

        /// <summary>The packages are the project's references before the change.</summary>
        public static void TriggerDependenciesChanged(IProjectService projectService, IEnumerable<ProjectPackage> previousPackages)
            => (projectService as ProjectServiceBase)?.DependenciesChanged?.Invoke(projectService, EventArgs.Empty);
    }
}
