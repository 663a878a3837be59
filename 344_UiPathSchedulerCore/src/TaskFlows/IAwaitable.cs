using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// A task or flow of a flow being built that others can wait for; its Id is known once the
    /// flow is stored.
    /// </summary>
    public interface IAwaitable
    {
        System.Guid Id { get; }

        TaskItemType TaskType { get; }

        IAwaitable SetAsFlowResult(ContinuationOptions continuationOptions = ContinuationOptions.None);
    }
}
