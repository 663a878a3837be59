using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems
{
    /// <summary>
    /// Model for the .mock type of file, extends WorkflowFileProjectItem by disallowing renaming and removing 
    /// the option for setting as a main entry point.
    /// </summary>
    public class MockFileProjectItem : WorkflowFileProjectItem, IQueryCanRename, ITestItem
    {
        internal const string MockItemIconUri = "MockProjectItemIcon";
        internal const string SynchronizeMockIconUri = "SynchronizeMockIcon";

        /// <summary>
        /// The optional predicate is handed to the base item unchanged and decides which paths may
        /// be modified.
        /// </summary>
        public MockFileProjectItem(WorkflowFileItemServices services, WorkflowProjectModel workflowProject, IProjectItem parent, string filePath, IProfile profile, System.Predicate<string> canModify = null)
            : base(services, workflowProject, parent, filePath, profile, canModify)
        {
        }

        /// <summary>
        /// Mock files show their own icon instead of the workflow one.
        /// </summary>
        public override string IconUri => MockItemIconUri;
        /// <summary>
        /// A mock is a copy of a workflow and can never be set as the main entry point.
        /// </summary>
        public override bool CanSetAsMain => false;
        /// <summary>
        /// Renaming is refused so a mock keeps the name that ties it to its workflow.
        /// </summary>
        public bool CanRename() => false;
        public override bool IsRpa => false;
    }
}
