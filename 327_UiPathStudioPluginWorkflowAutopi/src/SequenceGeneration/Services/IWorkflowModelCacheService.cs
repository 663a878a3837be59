using UiPath.Studio.Plugin.Workflow.Autopilot.SequenceGeneration.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.SequenceGeneration.Services;

/// <summary>
/// Defines a service for retrieving workflow model info for a specified workflow.
/// </summary>
internal interface IWorkflowModelCacheService
{
    /// <summary>
    /// Gets the workflow model (arguments and outline) for a given workflow.
    /// </summary>
    /// <param name="workflowPath">The path to the workflow file to process.</param>
    /// <returns>The workflow model corresponding to the specified workflow.</returns>
    Task<WorkflowModelDto> GetWorkflowModelsAsync(string workflowPath);
}
