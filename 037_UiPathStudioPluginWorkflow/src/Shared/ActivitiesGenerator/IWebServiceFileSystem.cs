/*
 * Web service file manager that can also begin editing a named service in a project, reporting a
 * bool asynchronously.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator
{
    public interface IWebServiceFileSystem : IWebServiceFileManager
    {
        Task<bool> BeginEditService(string webService, IProject project);
    }
}
