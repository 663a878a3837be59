using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project
{
    /// <summary>
    /// The services that every workflow file of the project tree uses, handed in as one object.
    /// </summary>
    public class WorkflowFileItemServices
    {
        public WorkflowFileItemServices(IExtendedFileSystem extendedFileSystem, IWorkflowFileItemEditService editService,
            IProjectFileValidatorService projectFileValidatorService, ITogglePublishableService togglePublishableService)
        {
            ExtendedFileSystem = extendedFileSystem;
            EditService = editService;
            ProjectFileValidatorService = projectFileValidatorService;
            TogglePublishableService = togglePublishableService;
        }

        public IExtendedFileSystem ExtendedFileSystem { get; }

        /// <summary>Says whether a file may be renamed or deleted.</summary>
        public IWorkflowFileItemEditService EditService { get; }

        public IProjectFileValidatorService ProjectFileValidatorService { get; }

        /// <summary>Moves a file in and out of the project's publishable files.</summary>
        public ITogglePublishableService TogglePublishableService { get; }
    }
}
