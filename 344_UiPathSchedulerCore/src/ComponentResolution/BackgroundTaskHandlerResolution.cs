/*
 * Maps a handler name to a handler implementation type and runs that handler's ExecuteAsync with
 * typed arguments. The type-based constructor reads the handler's generic interface through
 * BackgroundTaskHandlerTypeInfo and compiles an expression-tree delegate once, so later calls need
 * no reflection. ResolveArguments deserializes and validates a task's stored argument payload.
 * InvokeExecuteAsync then passes that object to the compiled delegate.
 * BackgroundTaskHandlerResolutionCache keeps one resolution per handler name for the life of the
 * process.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.ComponentResolution;

public class BackgroundTaskHandlerResolution : IBackgroundTaskHandlerResolution
{
    /// <summary>
    /// Assigned only by the type-based constructor; the name-and-flag constructor leaves it
    /// unassigned.
    /// </summary>
    private readonly HandlerInvokerDelegate _invoker;

    public BackgroundTaskHandlerResolution(string name, Type resolvedHandlerType)
    {

        Name = name;
        // BackgroundTaskHandlerTypeInfo throws InvalidOperationException unless exactly one
        // matching generic handler interface is found, so construction fails before any delegate
        // is compiled.
        TypeInfo = new BackgroundTaskHandlerTypeInfo(resolvedHandlerType);

        TaskDataPersist = TypeInfo.TaskDataPersist;

        // Must come after TypeInfo is set, because BuildInvokerExpression reads the interface,
        // argument and task info types from it.
        _invoker = BuildInvokerExpression().Compile();
    }

    /// <summary>
    /// Carries only a name and a persistence flag; TypeInfo and _invoker stay unassigned here.
    /// </summary>
    public BackgroundTaskHandlerResolution(string name, bool taskDataPersist)
    {
        Name = name;
        TaskDataPersist = taskDataPersist;
    }

    public string Name { get; }

    public bool TaskDataPersist { get; }

    public BackgroundTaskHandlerTypeInfo TypeInfo { get; }

    public object ResolveArguments(IBackgroundTaskInfo backgroundTask, Type handlerResolvedType)
    {
        // A resolved implementation type that differs from the one cached under this name is
        // rejected, because the cached argument type and delegate belong to the registered type.
        if (handlerResolvedType != TypeInfo.HandlerType)
        {
            throw new InvalidOperationException($"BackgroundTasksHandler for {backgroundTask.HandlerType} is registered with multiple handlers (registered='{TypeInfo.HandlerType?.GetFullName()}', resolved='{handlerResolvedType?.GetFullName()}').");
        }

        // CheckArguments throws if deserialization yields null or a type not assignable to
        // ArgumentType. It also throws if the task object's runtime type isn't assignable to the
        // handler's task info type.
        var arg = SerializationHelper.Deserialize(backgroundTask.Arguments, TypeInfo.ArgumentType);
        TypeInfo.CheckArguments(arg, backgroundTask.GetType());

        return arg;
    }

    /// <summary>
    /// Invoke handler execute async
    /// </summary>
    /// <param name="handler">Handler instance</param>
    /// <param name="executionContext">Execution info</param>
    /// <returns>Task which finishes when handler's execute has finished</returns>
    public Task<BackgroundTaskResult> InvokeExecuteAsync(IBackgroundTaskHandler handler, BackgroundTaskExecutionContext executionContext) =>
        _invoker(handler, executionContext.Arguments, executionContext.TaskInfo, executionContext.CancellationToken);

    /// <summary>
    /// Builds (handler, args, taskInfo, ct) =&gt; ((Interface)handler).ExecuteAsync((TArgs)args,
    /// (TTaskInfo)taskInfo, ct). The casts run at call time, so a mismatched object throws
    /// InvalidCastException inside the delegate.
    /// </summary>
    private Expression<HandlerInvokerDelegate> BuildInvokerExpression()
    {
        // Passing the exact parameter types selects the ExecuteAsync overload that matches this
        // handler's generic arguments.
        var method = TypeInfo.InterfaceType.GetMethod(nameof(IBackgroundTaskHandler<object>.ExecuteAsync), new[] { TypeInfo.ArgumentType, TypeInfo.TaskRuntimeInfoType, typeof(CancellationToken) });
        var handlerParam = Expression.Parameter(typeof(object), "handler");
        var argsParam = Expression.Parameter(typeof(object), "args");
        var backgroundTaskRuntimeInfoParam = Expression.Parameter(typeof(IBackgroundTaskRuntimeInfo), "backgroundTask");
        var ctParam = Expression.Parameter(typeof(CancellationToken), "ct");
        var call = Expression.Call(Expression.Convert(handlerParam, method.DeclaringType),
            method,
            Expression.Convert(argsParam, TypeInfo.ArgumentType),
            Expression.Convert(backgroundTaskRuntimeInfoParam, TypeInfo.TaskRuntimeInfoType),
            ctParam);

        return Expression.Lambda<HandlerInvokerDelegate>(
            call,
            handlerParam, argsParam, backgroundTaskRuntimeInfoParam, ctParam);
    }
}

/// <summary>
/// Entries are never removed. Under contention GetOrAdd may run a factory more than once, but only
/// one stored result is returned to all callers.
/// </summary>
public static class BackgroundTaskHandlerResolutionCache
{
    private static ConcurrentDictionary<string, IBackgroundTaskHandlerResolution> Items { get; } = new ConcurrentDictionary<string, IBackgroundTaskHandlerResolution>();

    public static IBackgroundTaskHandlerResolution GetOrAdd(string handlerType, Type handlerImplType)
    {
        return Items.GetOrAdd(handlerType, n => Get(n, handlerImplType));
    }

    public static IBackgroundTaskHandlerResolution GetOrAdd(string handlerType, Func<string, Type> handlerImplTypeResolver)
    {
        return Items.GetOrAdd(handlerType, n => Get(n, handlerImplTypeResolver(n)));
    }

    public static IBackgroundTaskHandlerResolution GetOrAdd(string handlerType, Func<string, IBackgroundTaskHandlerResolution> handlerResolutionResolver)
    {
        return Items.GetOrAdd(handlerType, n => handlerResolutionResolver(n));
    }

    /// <summary>
    /// A null type yields a null resolution. GetOrAdd stores that null under the name, so later
    /// lookups for the name return null without resolving again.
    /// </summary>
    private static IBackgroundTaskHandlerResolution Get(string name, Type handlerImplType)
    {
        if (handlerImplType == null)
        { return null; }

        return new BackgroundTaskHandlerResolution(name, handlerImplType);
    }
}
