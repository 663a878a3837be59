namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// The registered name and serialized parameters of the delegate that makes a task's arguments
    /// when it is scheduled; both null when the arguments are fixed.
    /// </summary>
    public interface ITaskArgumentDelegateInfo
    {
        string TaskArgumentDelegateType { get; }
        string TaskArgumentDelegateParams { get; }
    }
}
