using UiPath.Executor.Debugger.Client.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// The last two activity records that a robot reported during a run: the current one and the
    /// one before it.
    /// </summary>
    internal sealed class RobotExecutionStateContext
    {
        public ActivityRecord CurrentRecord { get; private set; }

        public ActivityRecord PreviousActivity { get; private set; }

        public void SetNewRecord(ActivityRecord record)
        {
            PreviousActivity = CurrentRecord;
            CurrentRecord = record;
        }
    }
}
