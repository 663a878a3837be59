using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IProjectLoaderService
    {
        IWorkflowProjectModel CurrentProject { get; }

        /// <summary>
        /// True while ReloadProject unloads and loads the project again, so listeners can tell a reload from a close and an open.
        /// </summary>
        bool IsReloadingProject { get; }

        /// <summary>
        /// Creating the app domain and loading the project are separate steps.
        /// </summary>
        Task CreateProjectAppDomain(IWorkflowProjectModel project);

        Task LoadProject(IWorkflowProjectModel project);

        void UnloadProjectAndAppDomain();

        /// <summary>
        /// With no project given, the method reloads whatever project the implementation chooses.
        /// </summary>
        Task ReloadProject(IWorkflowProjectModel project = null);
        event EventHandler ProjectLoaded;
        event EventHandler ProjectUnloading;
        event EventHandler ProjectUnloaded;
    }
}
