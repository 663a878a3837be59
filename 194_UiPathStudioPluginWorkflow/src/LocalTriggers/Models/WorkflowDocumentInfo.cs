/*
 * Adds the preprocessed workflow document to a loaded workflow's activity and path.
 */
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Models
{
    public class WorkflowDocumentInfo : WorkflowInfo
    {
        public IWorkflowDocument Document { get; set; }
    }
}
