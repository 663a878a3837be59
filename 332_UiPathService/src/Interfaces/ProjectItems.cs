/*
 * Pairs an installed workflow package with its install result. The constructor rejects a null
 * package so ProjectFolder can read its Directory, though default(ProjectItems) skips that check.
 */
using UiPath.Models;
using UiPath.NuGet;

namespace UiPath.Service.Interfaces
{
    public readonly struct ProjectItems
    {
        public ProjectItems(WorkflowFileInfo nugetPackage, InstallPackagesResult installResult)
        {
            NuGetPackage = nugetPackage ?? throw new System.ArgumentNullException(nameof(nugetPackage));
            InstallResult = installResult;
        }

        public WorkflowFileInfo NuGetPackage { get; }
        public string ProjectFolder => NuGetPackage.Directory;
        public InstallPackagesResult InstallResult { get; }
    }
}
