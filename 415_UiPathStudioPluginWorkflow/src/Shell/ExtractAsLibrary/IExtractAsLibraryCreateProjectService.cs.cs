/*
 * Creates the library project from the chosen extraction options, returning whether creation
 * succeeded along with the created project.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Models;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    internal interface IExtractAsLibraryCreateProjectService
    {
        Task<(bool, IProject)> CreateLibraryProject(ExtractAsLibraryOptions options);
    }
}
