/*
 * A project tree item for a test case workflow whose id, status and data variation file all live
 * in the TestCaseFileInfo passed in, so reads and writes of Status and DataVariationFileName go
 * straight to that object. The icon is chosen from whether the item is a workflow file, whether it
 * is valid, whether a data variation file is set and whether its status is Ignored. Renaming and
 * deleting also require the project service to allow editing, the item can never be set as main,
 * and toggling publishable is handed to the shared toggle service. Validation is built lazily and
 * can be swapped through SetValidatorFactory.
 */
using System;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;


namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems
{
    public class TestCaseFileProjectItem : WorkflowFileProjectItem, IQueryCanRename, IQueryCanDelete, ITestItem, IDataVariationProjectItem
    {
        public const string TestCaseInWorkIconUri = "TestCaseInWorkIcon";
        public const string TestCasePublishableIconUri = "TestCasePublishableIcon";
        public const string DataDrivenTestCaseInWorkIconUri = "DataDrivenTestCaseInWorkIcon";
        public const string DataDrivenTestCasePublishableIconUri = "DataDrivenTestCasePublishableIcon";
        internal const string InvalidTestCaseIconUri = "InvalidTestCaseIcon";

        private readonly TestCaseFileInfo _metadata;
        private readonly IProjectService _projectService;
        private readonly ITogglePublishableService _togglePublishableService;

        public TestCaseFileProjectItem(WorkflowFileItemServices services, WorkflowProjectModel workflowProject, IProjectItem parent, string filePath, TestCaseFileInfo metadata, IProjectService projectService, IProfile profile, Predicate<string> canModify = null) 
            : base(services, workflowProject, parent, filePath, profile, canModify)
        {
            _metadata = metadata;
            _projectService = projectService;
            _togglePublishableService = services.TogglePublishableService;
            // The Lazy defers creation until first use, so the validator receives a fully
            // constructed item.
            _validator = new Lazy<IValidator>(() =>
                new TestCaseFileProjectItemValidator(this, _projectService, _extendedFileSystem,services.ProjectFileValidatorService));
        }

        public Guid TestCaseId => _metadata.TestCaseId;

        public override EditingStatus Status
        {
            get => _metadata.EditingStatus;
            set => _metadata.EditingStatus = value;
        }

        public string DataVariationFileName
        {
            get => _metadata.DataVariationFilePath;
            set => _metadata.DataVariationFilePath = value;
        }

        /// <summary>
        /// The checks run in order: a non-workflow file gets no icon, an invalid one the invalid
        /// icon, and otherwise the data variation file and Ignored status pick one of four icons.
        /// For example, a valid item with a data variation file and a non-Ignored status gets
        /// DataDrivenTestCasePublishableIcon.
        /// </summary>
        public override string IconUri
        {
            get
            {
                if (!IsWorkflowFile())
                    return null;

                if (!IsValid)
                    return InvalidTestCaseIconUri;

                if (StringMethods.IsNullOrEmpty(DataVariationFileName))
                    return IsIgnored? TestCaseInWorkIconUri: TestCasePublishableIconUri;

                return IsIgnored? DataDrivenTestCaseInWorkIconUri : DataDrivenTestCasePublishableIconUri;
            }
        }

        public override bool CanSetAsMain => false;

        public bool CanRename()
        {
            return _projectService.CanEditProject();
        }

        public override bool CanDelete()
        {
            // Both the base rules and the project service must allow it; either one can block
            // deletion.
            return base.CanDelete() && _projectService.CanEditProject();
        }

        /// <summary>
        /// Replaces the lazy validator with one built from the given factory on first use; any
        /// validator already created through the old Lazy is no longer used.
        /// </summary>
        public void SetValidatorFactory(Func<IValidator> proTestCaseFileProjectItemValidatorFactory)
        {
            _validator = new Lazy<IValidator>(proTestCaseFileProjectItemValidatorFactory);
        }

        public override bool IsRpa => false;
        
        /// <summary>
        /// Only Ignored counts as ignored, so every other status is shown with a publishable icon.
        /// </summary>
        public override bool IsIgnored => Status == EditingStatus.Ignored;

        public override void ExecuteTogglePublishable()
        {
            _togglePublishableService.TogglePublishableItem(_workflowProject, this);
        }

        /// <summary>
        /// Writes through Status into the metadata object, so the change is visible to anything
        /// else that holds that metadata.
        /// </summary>
        public override void SetPublishableStatus(EditingStatus status)
        {
            Status = status;
        }
    }
}
