/*
 * A contract for turning a background task's arguments into an object for a resolved handler type,
 * and for invoking a handler with an execution context.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IBackgroundTaskHandlerResolution
{
    object ResolveArguments(IBackgroundTaskInfo backgroundTask, Type handlerResolvedType);
    Task<BackgroundTaskResult> InvokeExecuteAsync(IBackgroundTaskHandler handler, BackgroundTaskExecutionContext executionContext);
}
