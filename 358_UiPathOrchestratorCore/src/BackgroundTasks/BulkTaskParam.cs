using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// One task of a bulk enqueue: its handler's arguments and its options.
    /// </summary>
    public class BulkTaskParam
    {
        public object Arguments { get; set; }

        public BackgroundTaskOptions Options { get; set; }
    }
}
