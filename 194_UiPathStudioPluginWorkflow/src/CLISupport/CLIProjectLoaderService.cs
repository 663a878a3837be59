/*
 * Implements the project loader for the command-line host with almost no behaviour. LoadProject
 * only records the project in CurrentProject, and UnloadProjectAndAppDomain clears it again.
 * Creating an app domain and reloading both complete at once without doing any work.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CLISupport
{
    internal class CLIProjectLoaderService : IProjectLoaderService
    {
        public IWorkflowProjectModel CurrentProject { get; private set; }

        /// <summary>
        /// The empty accessors accept subscriptions without storing them, and nothing here raises
        /// this event or the other two.
        /// </summary>
        public event EventHandler ProjectLoaded
        {
            add { }
            remove { }
        }

        public event EventHandler ProjectUnloading
        {
            add { }
            remove { }
        }

        public event EventHandler ProjectUnloaded
        {
            add { }
            remove { }
        }
        public Task CreateProjectAppDomain(IWorkflowProjectModel project)
        {
            return Task.CompletedTask;
        }

        public Task LoadProject(IWorkflowProjectModel project)
        {
            this.CurrentProject = project;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Never: ReloadProject does nothing here.
        /// </summary>
        public bool IsReloadingProject => false;

        public Task ReloadProject(IWorkflowProjectModel project = null)
        {
            return Task.CompletedTask;
        }

        public void UnloadProjectAndAppDomain()
        {
            CurrentProject = null;
        }
    }
}
