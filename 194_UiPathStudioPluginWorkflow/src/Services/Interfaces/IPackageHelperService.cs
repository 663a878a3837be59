/*
 * Contract that returns a ProjectPackage for an assembly location, chosen from the given parent
 * dependencies.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IPackageHelperService
    {
        ProjectPackage GetPackageName(IEnumerable<Shared.ParentDependency> dependencies, string assemblyLocation);
    }
}
