/*
 * Full view of a queued task: the handler type, serialized arguments and context properties on top
 * of its runtime info, plus id setters and conversion to a task data record.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskInfo : IBackgroundTaskRuntimeInfo, ITaskIdInfo
    {
        string HandlerType { get; }
        string Arguments { get; }
        string ContextProperties { get; }
        void Initialize(IBackgroundTaskQueueConfig queueConfig, string handlerType, string arguments, BackgroundTaskOptions options);
        void SetId(long id);
        void SetTaskId(System.Guid taskId);

        ITaskDataInfo ToTaskData();
    }
}
