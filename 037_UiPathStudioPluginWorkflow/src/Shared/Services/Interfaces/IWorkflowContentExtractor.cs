using System.Collections.Generic;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Reads a workflow file's arguments and the workflows it invokes without loading the workflow.
    /// </summary>
    public interface IWorkflowContentExtractor
    {
        IEnumerable<WorkflowArgumentInfo> GetWorkflowArgumentsFast(string file);

        IEnumerable<string> GetWorkflowReferencesFast(string file);
    }
}
