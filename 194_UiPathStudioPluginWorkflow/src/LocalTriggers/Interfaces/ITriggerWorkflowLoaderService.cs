/*
 * Contract for loading a workflow from a file path into document info, and for preparing an
 * activity for an update.
 */
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    public interface ITriggerWorkflowLoaderService
    {
        WorkflowDocumentInfo LoadWorkflow(string workflowPath);

        void PrepareForUpdate(Activity activity);
    }
}
