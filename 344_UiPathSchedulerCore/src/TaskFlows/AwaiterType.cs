namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// What an awaiter waits for and what it does when that is done. Stored as int: keep the
    /// numbers of existing members.
    /// </summary>
    public enum AwaiterType
    {
        /// <summary>Runs its continuation after a task.</summary>
        Task = 0,
        /// <summary>Runs its continuation after a task flow.</summary>
        TaskFlow = 1,
        /// <summary>Member of a group that continues once every member is done.</summary>
        WhenAll = 2,
        /// <summary>Member of a group that continues once any member is done.</summary>
        WhenAny = 3,
        /// <summary>Starts its task when the flow starts.</summary>
        FlowInitializer = 4,
        /// <summary>Takes the result of a task of the flow as the flow's result.</summary>
        SetFlowResultFromTaskResult = 5,
        /// <summary>Takes the result of an awaited task or flow as the waiting task's result.</summary>
        SetTaskResultFromChildTaskOrFlow = 6,
        /// <summary>Takes the result of an external task as the waiting task's result.</summary>
        SetTaskResultFromExternalTask = 7
    }
}
