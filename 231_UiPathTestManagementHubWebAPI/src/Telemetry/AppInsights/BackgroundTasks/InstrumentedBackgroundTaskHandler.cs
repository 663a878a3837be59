/*
 * Wraps scheduler background task handlers so each execution is recorded as an Application
 * Insights operation. The factory maps a task name to a registered handler type, resolves the
 * handler and builds a closed InstrumentedBackgroundTaskHandler around it. At run time the wrapper
 * opens a scope to get telemetry and runs the inner handler inside TrackOperation. It marks the
 * operation failed on an exception, or successful according to the returned result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.AspNetCore;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.BackgroundTasks;

public sealed partial class InstrumentedBackgroundTaskHandler<THandler, TArgs, TTaskInfo> : IBackgroundTaskHandler<TArgs, TTaskInfo>
    where THandler : class, IBackgroundTaskHandler<TArgs, TTaskInfo>
    where TTaskInfo : IBackgroundTaskRuntimeInfo
{
    private readonly THandler _inner;
    private readonly IServiceScopeFactory _scopeFactory;

    public InstrumentedBackgroundTaskHandler(THandler inner, IServiceScopeFactory scopeFactory)
    {
        _inner = inner;
        _scopeFactory = scopeFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(TArgs args, TTaskInfo backgroundTask, CancellationToken ct = default)
    {
        // The scope lives for the whole execution, so the scoped telemetry instance stays valid
        // while the operation is tracked.
        using var scope = _scopeFactory.CreateScope();
        var telemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
        BackgroundTaskResult res = default;

        // Defined as a local function so it can capture res and telemetry. TrackOperation invokes
        // it, and the outcome is read back from res afterwards.
        async Task FinalizeAndTrackOperation()
        {
            try
            {
                res = await _inner.ExecuteAsync(args, backgroundTask, ct);
            }
            catch (Exception e)
            {
                telemetry.AppInsightsContext.Fail(e);
                // The exception is rethrown after the operation is marked failed, so callers still
                // see the failure.
                throw;
            }

            try
            {
                telemetry.AppInsightsContext.Success(BackgroundTaskResult2Boolean(res));
                // The result message is stored under error.message, including for results that
                // count as successful.
                telemetry.AppInsightsContext.MetricsAndProperties.Properties["error.message"] = res.Message;
            }
            catch
            {
                // best-effort; don't mask the result
            }
        }

        // The operation is named after the argument type, for example args of type SyncArgs give
        // "BackgroundTask:SyncArgs".
        await telemetry.TrackOperation($"BackgroundTask:{typeof(TArgs).Name}", InstrumentedOperationType.Trace, func: FinalizeAndTrackOperation);
        return res;
    }
}

public sealed class InstrumentedBackgroundTaskHandlerFactory : IBackgroundTaskHandlerFactory
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IOptionsMonitor<BackgroundTaskHandlerFactoryOptions> _optionsMonitor;

    public InstrumentedBackgroundTaskHandlerFactory(
        IServiceProvider serviceProvider,
        IOptionsMonitor<BackgroundTaskHandlerFactoryOptions> optionsMonitor)
    {
        _serviceProvider = serviceProvider;
        _optionsMonitor = optionsMonitor;
    }

    public IBackgroundTaskHandler? Create(ComponentResolutionArgs args)
    {
        var handlerType = GetHandlerRegisteredType(args);
        var sp = args.ServiceProvider ?? _serviceProvider;
        // The handler comes from the caller's provider when one is supplied, otherwise from the
        // root provider. A service that isn't an IBackgroundTaskHandler yields null.
        if (sp.GetRequiredService(handlerType) is not IBackgroundTaskHandler handler)
            return null;

        var metadata = new BackgroundTaskHandlerTypeInfo(handler.GetType());
        // The generic arguments are taken from the handler's runtime type, so the wrapper matches
        // the exact handler, argument and runtime-info types the handler implements.
        var wrapperType = typeof(InstrumentedBackgroundTaskHandler<,,>)
            .MakeGenericType(metadata.HandlerType, metadata.ArgumentType, metadata.TaskRuntimeInfoType);

        var wrapper = Activator.CreateInstance(
            wrapperType,
            handler,
            _serviceProvider.GetRequiredService<IServiceScopeFactory>());

        return wrapper as IBackgroundTaskHandler;
    }

    public Type GetHandlerRegisteredType(ComponentResolutionArgs args, bool throwNotRegistered = true)
    {
        var factoryOptions = _optionsMonitor.Get(nameof(BackgroundTaskHandlerFactoryOptions));
        // Options are read under the name of the options type. When throwNotRegistered is false,
        // an unresolved name returns whatever TryResolveType produced instead of throwing.
        if (!factoryOptions.TryResolveType(args.Name, out var type) && throwNotRegistered)
        {
            throw new NotSupportedException("A handler for " + args.Name + " was not registered");
        }

        return type;
    }
}
