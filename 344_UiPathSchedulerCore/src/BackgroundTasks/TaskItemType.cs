/*
 * Kinds of task record: a single task, a task flow, or an external task.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public enum TaskItemType : int
    {
        Task = 0,
        TaskFlow = 10,
        External = 20
    }
}
