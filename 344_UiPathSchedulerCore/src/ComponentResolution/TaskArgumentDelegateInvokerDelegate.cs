/*
 * Untyped signature for invoking a task argument delegate; it returns a non-generic Task, so any
 * result is read separately.
 */
using System.Threading.Tasks;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    public delegate Task TaskArgumentDelegateInvokerDelegate(object taskArgumentDelegate, object parameters, TaskScheduleContext continuationContext);
}
