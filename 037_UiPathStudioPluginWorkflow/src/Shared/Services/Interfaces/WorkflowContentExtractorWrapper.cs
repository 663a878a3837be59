/*
 * Exposes the static WorkflowContentExtractor through the IWorkflowContentExtractor interface, so
 * the argument and reference reading can be passed around as an instance.
 */
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

public sealed class WorkflowContentExtractorWrapper : IWorkflowContentExtractor
{
    /// <summary>
    /// Each member passes the file path through unchanged and returns the static method's sequence
    /// directly, so its evaluation and errors come from there.
    /// </summary>
    public IEnumerable<WorkflowArgumentInfo> GetWorkflowArgumentsFast(string file)
        => WorkflowContentExtractor.GetWorkflowArgumentsFast(file);

    public IEnumerable<string> GetWorkflowReferencesFast(string file)
        => WorkflowContentExtractor.GetWorkflowReferencesFast(file);
}
