/*
 * Declares reading a project's WorkflowState from disk, synchronously or asynchronously, and
 * saving it asynchronously.
 */
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public interface IJitAssemblyWorkflowStateSerializer
{
    WorkflowState GetWorkflowStateFromDisk(string projectDirectory);

    ValueTask<WorkflowState> GetWorkflowStateFromDiskAsync(string projectDirectory);

    ValueTask SaveWorkflowStateAsync(string projectDirectory, WorkflowState workflowState);
}
