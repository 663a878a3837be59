using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.ComponentResolution;

/// <summary>
/// Resolves one registered argument-delegate type and holds compiled delegates that call its
/// GetArgumentsAsync and unwrap the typed result, so no reflection runs per invocation.
/// </summary>
public class TaskArgumentDelegateResolution : ITaskArgumentDelegateResolution
{
    /// <summary>
    /// The invocation expression for the method 
    /// </summary>
    private readonly
        TaskArgumentDelegateInvokerDelegate _invoker;

    /// <summary>
    /// The expression extracting the result and action from the task
    /// </summary>
    private readonly
        TaskArgumentDelegateResultExtractorDelegate _taskResultExtractor;

    /// <summary>
    /// Both expressions are compiled here, once per instance; a type that fails validation throws
    /// from the TypeInfo constructor before any compilation.
    /// </summary>
    public TaskArgumentDelegateResolution(
        string name,
        Type resolvedTaskArgumentDelegateType)
    {
        Name = name;
        TypeInfo = new TaskArgumentDelegateTypeInfo(resolvedTaskArgumentDelegateType);
        // TypeInfo must be assigned first because both builders read its InterfaceType,
        // ParametersType and ArgumentsType.
        _invoker = BuildInvokerExpression().Compile();
        _taskResultExtractor = BuildResultExtractorExpression().Compile();
    }

    public string Name { get; }

    public TaskArgumentDelegateTypeInfo TypeInfo { get; }

  
    /// <summary>
    /// Resolve the task-arguments delegate parameters by deserializing them from the delegate info.
    /// If there are multiple registered delegate handlers for the <paramref name="taskArgumentDelegate"/>, this method will throw.
    /// </summary>
    /// <param name="taskArgumentDelegate"></param>
    /// <param name="taskArgumentDelegateResolvedType"></param>
    /// <returns></returns>
    public object ResolveParameters(ITaskArgumentDelegateInfo taskArgumentDelegate, Type taskArgumentDelegateResolvedType)
    {
        // we are currently evaluating for a singular resolved delegate type 
        if (taskArgumentDelegateResolvedType != TypeInfo.DelegateType)
        {
            // A cache entry is keyed by name only, so a second type registered under the same name
            // lands here instead of being resolved silently.
            throw new InvalidOperationException(
                $"TaskArgumentDelegate for {taskArgumentDelegate.TaskArgumentDelegateType} is registered with multiple argument delegates (registered='{TypeInfo.DelegateType.GetFullName()}', resolved='{taskArgumentDelegateResolvedType.GetFullName()}').");
        }

        // if the resolved type matches 
        var taskParameters = SerializationHelper.Deserialize(taskArgumentDelegate.TaskArgumentDelegateParams, TypeInfo.ParametersType);
        // Deserializing into ParametersType can still yield null; CheckParameters throws on that
        // rather than letting a null reach the invoker.
        TypeInfo.CheckParameters(taskParameters);

        return taskParameters;
    }

    /// <summary>
    /// Call the delegate invoker which returns all task flow arguments or actions.
    /// </summary>
    /// <param name="taskArgumentDelegate"></param>
    /// <param name="parameters">the deserialized parameters of the delegate</param>
    /// <param name="continuationContext">the context indicating when the task flow should continue</param>
    /// <returns></returns>
    public async Task<TaskArgumentDelegateResult<object>> InvokeGetArgumentsAsync(
        ITaskArgumentsDelegate taskArgumentDelegate,
        object parameters,
        TaskScheduleContext continuationContext)
    {
        // The invoker returns the untyped Task; it is kept so the extractor can read its Result
        // after the await.
        var invokerTask = _invoker(taskArgumentDelegate, parameters, continuationContext);
        // Awaiting first means faults and cancellation surface here, and Result is read only from
        // a completed task, so it does not block.
        await invokerTask;

        return _taskResultExtractor(invokerTask);
    }

    private Expression<TaskArgumentDelegateInvokerDelegate> BuildInvokerExpression()
    {
        // GetMethod returns null when no GetArgumentsAsync with exactly these parameter types
        // exists on the interface; Expression.Call then fails during construction.
        var method = TypeInfo.InterfaceType.GetMethod(
            "GetArgumentsAsync",
            new[] { TypeInfo.ParametersType, typeof(TaskScheduleContext) });

        var delegateParameters = Expression.Parameter(typeof(object), "taskArgumentDelegate");
        var parametersParameters = Expression.Parameter(typeof(object), "parameters");
        var continuationParameters = Expression.Parameter(typeof(TaskScheduleContext), "continuationContext");

        // Builds (d, p, c) => ((Interface)d).GetArgumentsAsync((TParams)p, c); a wrong runtime
        // type throws InvalidCastException at invocation.
        return Expression.Lambda<TaskArgumentDelegateInvokerDelegate>(
            Expression.Call(
                Expression.Convert(delegateParameters, method.DeclaringType),
                method,
                Expression.Convert(parametersParameters, TypeInfo.ParametersType),
                continuationParameters),
            delegateParameters,
            parametersParameters,
            continuationParameters);
    }

    /// <summary>
    /// Builds task =&gt; new
    /// TaskArgumentDelegateResult&lt;object&gt;(((Task&lt;TaskArgumentDelegateResult&lt;TArgs&gt;&gt;)task).Result.Action,
    /// (object)Result.Arguments), re-wrapping the typed result as object.
    /// </summary>
    private Expression<TaskArgumentDelegateResultExtractorDelegate> BuildResultExtractorExpression()
    {
        // method signature
        var taskResultType = typeof(TaskArgumentDelegateResult<>).MakeGenericType(TypeInfo.ArgumentsType);
        var genericTaskType = typeof(Task<>).MakeGenericType(taskResultType);

        // resolve properties on task result via reflection
        var actionPropertyInfo =
            taskResultType.GetProperty(nameof(TaskArgumentDelegateResult<object>.Arguments));
        // The two local names are crossed, each holding the other property. They are used crossed
        // below, so the constructor still receives Action first and Arguments second.
        var argumentPropertyInfo =
            taskResultType.GetProperty(nameof(TaskArgumentDelegateResult<object>.Action));
        // Result is read through the closed Task<TaskArgumentDelegateResult<TArgs>> type, so the
        // task passed in must be exactly that generic shape.
        var resultPropertyInfo = genericTaskType.GetProperty("Result");
        var taskArgumentDelegateResultType = typeof(TaskArgumentDelegateResult<object>).GetConstructor(
            BindingFlags.Instance | BindingFlags.Public, null,
            new[] { typeof(BackgroundTaskAction), typeof(object) }, null);

        var resultParameter = Expression.Parameter(typeof(Task), "task");
        var genericResultExpr = Expression.Call(
            Expression.Convert(resultParameter, genericTaskType),
            resultPropertyInfo.GetGetMethod()
        );
        var taskArgumentsMethodCallExpr = Expression.Call(
            genericResultExpr,
            actionPropertyInfo.GetGetMethod());
        var taskActionMethodCallExpr = Expression.Call(
            genericResultExpr,
            argumentPropertyInfo.GetGetMethod());

        return Expression.Lambda<TaskArgumentDelegateResultExtractorDelegate>(
            Expression.New(
                taskArgumentDelegateResultType,
                taskActionMethodCallExpr,
                Expression.Convert(taskArgumentsMethodCallExpr, typeof(object))
            ),
            resultParameter
        );
    }
}
