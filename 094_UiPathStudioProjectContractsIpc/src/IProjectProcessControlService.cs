using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Project.Contracts.Ipc
{
    /// <summary>
    /// The main service of the project process: it opens the project in two stages and loads
    /// assemblies into the process.
    /// </summary>
    public interface IProjectProcessControlService : IMultiServiceProcess<ProjectProcessInitArgs>
    {
        /// <summary>
        /// Loads the project's assemblies; one result per assembly that was tried.
        /// </summary>
        Task<AssemblyLoadResult[]> ExecuteStageOneOpen(ProjectProcessOpenStageOneArgs args);

        Task<bool> ExecuteStageTwoOpen(ProjectProcessOpenStageTwoArgs args);

        Task<AssemblyLoadResult[]> LoadAssemblies(string[] paths);

        Task NotifyConnectionEstablished();
    }
}
