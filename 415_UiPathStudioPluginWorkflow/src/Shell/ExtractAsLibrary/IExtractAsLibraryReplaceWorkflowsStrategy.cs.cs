/*
 * Replacement strategy with the same signature; the manager picks it when the mode is
 * ReplaceInvokedWorkflows.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    internal interface IExtractAsLibraryReplaceWorkflowsStrategy
    {
        Task Replace(string libraryProjectName, ProjectPackage installedPackage, bool deleteWorkflows);
    }
}
