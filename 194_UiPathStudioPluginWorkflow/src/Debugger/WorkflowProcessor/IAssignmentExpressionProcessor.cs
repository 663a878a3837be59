using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowProcessor;

/// <summary>
/// Applies the edits that a job collected while a run was paused to that run (one processor per
/// workflow); the result tells whether they could be applied.
/// </summary>
internal interface IAssignmentExpressionProcessor
{
    Task<bool> ProcessJob(ModelChangedJob job);
}
