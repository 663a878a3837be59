namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Awaitables that a continuation waits for together, all of them or any of them.
    /// </summary>
    public interface IAwaitableGroup
    {
        IAwaitable[] Awaitables { get; }

        AwaiterType AwaiterType { get; }
    }
}
