/*
 * Replaces execution templates with those from the installed library package, given the library
 * project's name.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    internal interface IExtractAsLibraryExecutionTemplatesService
    {
        Task ReplaceWithPackageTemplates(string libraryProjectName, ProjectPackage installedPackage);
    }
}
