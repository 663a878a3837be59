using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;

namespace UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator
{
    /// <summary>
    /// The project's web-service files, with the permission to edit a service.
    /// </summary>
    public interface IWebServiceFileSystem : IWebServiceFileManager
    {
        /// <summary>
        /// Returns a task that reports whether editing of the named service started.
        /// </summary>
        Task<bool> BeginEditService(string webService, IProject project);
    }
}
