using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services;

/// <summary>
/// The state of the run that the designer shows, and stopping it.
/// </summary>
internal interface IDesignerExecutionService
{
    ExecutionState State { get; }

    Task StopAsync();
}
