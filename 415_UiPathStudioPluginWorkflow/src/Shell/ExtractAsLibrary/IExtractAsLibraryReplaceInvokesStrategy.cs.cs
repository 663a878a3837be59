/*
 * Replacement strategy taking the library name, the installed package and a flag for deleting the
 * replaced workflows.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    internal interface IExtractAsLibraryReplaceInvokesStrategy
    {
        Task Replace(string libraryProjectName, ProjectPackage installedPackage, bool deleteWorkflows);
    }
}
