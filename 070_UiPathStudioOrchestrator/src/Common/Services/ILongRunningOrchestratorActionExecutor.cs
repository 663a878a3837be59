using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Orchestrator.Common.Services
{
    /// <summary>
    /// Executes long running Orchestrator actions.
    /// </summary>
    public interface ILongRunningOrchestratorActionExecutor
    {
        /// <summary>
        /// Executes the given long running Orchestrator action asynchronously.
        /// </summary>
        /// <param name="actionAsync">The action to execute.</param>
        /// <returns>The execution task.</returns>
        Task ExecuteAsync(Func<Task> actionAsync);
    }
}
