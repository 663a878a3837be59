using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Marks a task argument delegate; delegates implement one of the generic forms below.
    /// </summary>
    public interface ITaskArgumentsDelegate
    {
    }

    /// <summary>
    /// Makes a task's arguments from its parameters when the task is scheduled, or cancels it.
    /// </summary>
    public interface ITaskArgumentsDelegate<TParameters, TArguments> : ITaskArgumentsDelegate
    {
        Task<TaskArgumentDelegateResult<TArguments>> GetArgumentsAsync(TParameters parameters, TaskScheduleContext context);
    }

    /// <summary>
    /// Delegate whose arguments are not typed.
    /// </summary>
    public interface ITaskArgumentsDelegate<TParameters> : ITaskArgumentsDelegate<TParameters, object>
    {
    }
}
