using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes
{
    /// <summary>
    /// A factory of one kind of workflow project (process, library, business): it tells its
    /// projects by output type and profile, makes the project model over a project file, checks
    /// it, and shows the kind's settings while the project is open.
    /// </summary>
    public abstract class BaseWorkflowProjectFactory
    {
        protected readonly IExtendedFileSystem _fileSystem;

        protected BaseWorkflowProjectFactory(BaseWorkflowProjectFactoryEnvironment env)
        {
            _fileSystem = env.FileSystem;
            CurrentProfile = env.CurrentProfile;
        }

        protected IProfile CurrentProfile { get; }

        public abstract string FactoryId { get; }

        /// <summary>The tag that the kind's project templates carry.</summary>
        public abstract string Tag { get; }

        /// <summary>The kind's name as it is shown; null for a kind that shows none.</summary>
        protected virtual string ProjectTypeLocalizedString => null;

        /// <summary>How the kind's projects run by default (attended or unattended).</summary>
        protected abstract RuntimeBehavior DesiredDefaultRuntimeBehavior { get; }

        protected abstract OutputType OutputType { get; }

        protected abstract ProjectProfile ProjectProfile { get; }

        public abstract PersistenceOptions GetSaveOptions(IProject project);

        protected abstract WorkflowProjectModel CreateModel(IWorkflowProject baseProject, IEnumerable<string> unmodifiableFiles, IProjectTemplate projectTemplate);

        protected abstract void RegisterProjectSettings(WorkflowProjectModel workflowProjectModel);

        protected abstract void UnregisterProjectSettings();

        /// <summary>Whether the project file is of this factory's kind: its output type and profile.</summary>
        public virtual bool CanOpen(IWorkflowProject project)
        {
            return project.OutputType == OutputType && project.ProjectProfile == ProjectProfile;
        }

        /// <summary>Prepares a project just made from a template; the kinds that need it add their own work.</summary>
        public virtual void InitializeNewProject(IProject project)
        {
        }

        /// <summary>Throws when the project can't be opened as this kind; every project passes unless the kind checks more.</summary>
        public virtual Task ValidateProject(IProject project)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes the project model over the project file, checks it and registers the kind's
        /// project settings; a project that fails the check is not opened.
        /// </summary>
        public async Task<IProject> OpenProject(IWorkflowProject project, IEnumerable<string> unmodifiableFiles, IProjectTemplate projectTemplate = null)
        {
            var model = CreateModel(project, unmodifiableFiles, projectTemplate);
            await ValidateProject(model);
            if (projectTemplate != null)
            {
                InitializeNewProject(model);
            }
            RegisterProjectSettings(model);
            return model;
        }

        /// <summary>Takes the kind's project settings away when its project closes.</summary>
        public void CloseProject()
        {
            UnregisterProjectSettings();
        }
    }
}
