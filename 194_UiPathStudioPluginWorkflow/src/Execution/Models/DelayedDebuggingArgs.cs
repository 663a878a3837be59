using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Execution
{
    /// <summary>
    /// Handed with the execution command of a delayed debug run (one that waits for the user to
    /// edit values first): the callbacks that go on with the run or drop it.
    /// </summary>
    public class StartDelayedDebuggingArgs
    {
        public Func<Task<ContinueDelayedDebuggingResult>> ContinueCallback { get; set; }

        /// <summary>Drops the run; the flag says whether the errors shown for it are cleared.</summary>
        public Func<bool, Task> StopCallback { get; set; }
    }

    /// <summary>
    /// Whether a delayed debug run may go on, and how its start configuration changes when it does.
    /// </summary>
    public class ContinueDelayedDebuggingResult
    {
        public bool Success { get; set; }

        public Action<ExecutionConfig> UpdateExecutionConfig { get; set; }
    }
}
