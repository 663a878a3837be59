/*
 * Defines a workflow template for mock files that is never offered for user selection: it takes
 * only an id and factory id, passes nulls and an empty output-type list to the base, and holds an
 * OriginalWorkflow string that callers set.
 */
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using WorkflowProject = UiPath.Project.ProjectData.OutputType;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking
{
    public class MockFileTemplate : PromptableWorkflowTemplate
    {
        public MockFileTemplate(string id, string factoryId, bool requiresProjectWriteAccess = false)
            : base(id, factoryId, WorkflowDocumentType.Workflow, null, null, null, new WorkflowProject[] { }, default)
        {
            RequiresProjectWriteAccess = requiresProjectWriteAccess;
        }

        public override bool IsUserSelectable => false;

        public string OriginalWorkflow { get; set; }
    }
}
