using System;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process
{
    /// <summary>
    /// A file of a workflow project's tree. A file listed in the project's ignored files is not
    /// published; its validator checks the file when the project is validated.
    /// </summary>
    public class WorkflowFileProjectItem : FileProjectItem, IWorkflowFileProjectItem, IQueryCanDelete, IQueryRpaFile, IQueryExceptionHandler
    {
        protected readonly WorkflowProjectModel _workflowProject;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly IWorkflowFileItemEditService _editService;
        protected readonly IProfile _profile;
        private readonly ITogglePublishableService _togglePublishableService;
        private EditingStatus? _status;
        protected Lazy<IValidator> _validator;

        public WorkflowFileProjectItem(WorkflowFileItemServices services, WorkflowProjectModel workflowProject, IProjectItem parent, string filePath,
            IProfile profile, Predicate<string> canModify = null)
            : base(parent, filePath, canModify)
        {
            _workflowProject = workflowProject;
            _extendedFileSystem = services.ExtendedFileSystem;
            _editService = services.EditService;
            _togglePublishableService = services.TogglePublishableService;
            _profile = profile;
            _validator = new Lazy<IValidator>(() => new WorkflowFileProjectItemValidator(this, services.ProjectFileValidatorService));
        }

        /// <summary>A workflow (.xaml) is shown as one; any other file stays a plain file.</summary>
        public override ProjectItemType ProjectItemType => IsWorkflowFile() ? ProjectItemType.Workflow : ProjectItemType.File;

        /// <summary>Only a workflow can be the project's main workflow.</summary>
        public override bool CanSetAsMain => IsWorkflowFile();

        /// <summary>Whether the file belongs to the automation itself; test cases and mocks say no.</summary>
        public virtual bool IsRpa => true;

        /// <summary>Whether the file is the project's global exception handler.</summary>
        public bool IsExceptionHandler => _workflowProject.ExceptionHandlerWorkflow?.Location.IsPathEqual(Location) == true;

        /// <summary>The file is listed in the project's ignored files, so it is not published.</summary>
        public virtual bool IsIgnored
        {
            get
            {
                var relativePath = Location.MakeRelative(_workflowProject.Directory);
                return _workflowProject.IgnoredFiles?.Any(path => path.IsPathEqual(relativePath)) == true;
            }
        }

        /// <summary>The file's publish state; until one is set, it follows the ignored files.</summary>
        public virtual EditingStatus Status
        {
            get => _status ?? (IsIgnored ? EditingStatus.Excluded : EditingStatus.Included);
            set => _status = value;
        }

        public override IValidator GetValidator() => _validator.Value;

        public virtual bool CanDelete() => _editService.CanDelete(this);

        /// <summary>Moves the file in or out of the project's ignored files.</summary>
        public virtual void ExecuteTogglePublishable()
        {
            _togglePublishableService.TogglePublishableItem(_workflowProject, Location);
        }

        public virtual void SetPublishableStatus(EditingStatus status)
        {
            _togglePublishableService.SetPublishableStatus(_workflowProject, Location, status);
        }

        protected bool IsWorkflowFile() => Location.HasWorkflowExtension();
    }
}
