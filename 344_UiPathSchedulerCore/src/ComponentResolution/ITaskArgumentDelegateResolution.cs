/*
 * Describes one registered task argument delegate: it resolves the delegate's parameters for its
 * resolved type and invokes it with a continuation context, getting the arguments back as an
 * object result.
 */
using System.Threading.Tasks;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    public interface ITaskArgumentDelegateResolution
    {
        string Name { get; }
        TaskArgumentDelegateTypeInfo TypeInfo { get; }

        object ResolveParameters(ITaskArgumentDelegateInfo taskArgumentDelegate, System.Type taskArgumentDelegateResolvedType);
        Task<TaskArgumentDelegateResult<object>> InvokeGetArgumentsAsync(ITaskArgumentsDelegate taskArgumentDelegate, object parameters, TaskScheduleContext continuationContext);
    }
}
