/*
 * Describes one registered handler: its name, whether its task data persists, and its type info.
 * It turns a task's arguments into the handler's argument object and invokes the handler with an
 * execution context.
 */
using System;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    public interface IBackgroundTaskHandlerResolution
    {
        string Name { get; }
        bool TaskDataPersist { get; }
        BackgroundTaskHandlerTypeInfo TypeInfo { get; }

        object ResolveArguments(IBackgroundTaskInfo backgroundTask, Type handlerResolvedType);
        Task<BackgroundTaskResult> InvokeExecuteAsync(IBackgroundTaskHandler handler, BackgroundTaskExecutionContext executionContext);
    }
}
