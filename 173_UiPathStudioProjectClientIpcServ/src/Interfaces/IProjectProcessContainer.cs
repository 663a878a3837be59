using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Project.Client.Ipc.Interfaces;
using UiPath.Studio.Project.Contracts.Ipc;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Ipc.Shared.Interfaces
{
    /// <summary>
    /// The process that a project is opened in, for one target framework: started by Initialize,
    /// then the project is opened in two stages.
    /// </summary>
    public interface IProjectProcessContainer : IProcessContainer, IProcessCallback
    {
        /// <summary>
        /// Starts the process; a timeout is raised as a recoverable error.
        /// </summary>
        Task<bool> Initialize(ProjectProcessInitArgs args);

        /// <summary>
        /// Loads the project's assemblies in the process.
        /// </summary>
        Task<AssemblyLoadResult[]> ExecuteStageOneOpen(ProjectProcessOpenStageOneArgs args);

        /// <summary>
        /// Connects the registered services, then opens the project; true unless it throws.
        /// </summary>
        Task<bool> ExecuteStageTwoOpen(ProjectProcessOpenStageTwoArgs args);

        TargetFramework GetTargetFramework();

        Task<AssemblyLoadResult[]> LoadAssemblies(string[] paths);

        Task NotifyConnectionEstablished();
    }
}
