/*
 * Signature for invoking a handler untyped, passing handler and arguments as objects with the
 * task's runtime info.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    public delegate Task<BackgroundTaskResult> HandlerInvokerDelegate(object handler, object args, IBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct);
}
