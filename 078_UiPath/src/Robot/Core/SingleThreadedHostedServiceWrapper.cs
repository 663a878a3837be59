/*
 * Adapts services that implement ISingleThreadedHostedService so the host can run them as
 * IHostedService instances. The wrapper passes StartAsync and StopAsync through
 * _taskScheduler.Run, each inside an OpenTelemetry operation named after the wrapped type, and
 * sends disposal to DisposeCore. The extension methods register the service together with its
 * wrapper. The wrapper derives from SingleThreadedDisposable, so the factory-based registrations
 * made here pass the disposable check in SingleThreadedDisposableDiValidation.
 */
using UiPath.OpenTelemetry;
using UiPath.Shared.Threading;

namespace UiPath.Robot.Core;

public interface ISingleThreadedHostedService
{
    Task StartAsync(CancellationToken cancellationToken);
    Task StopAsync(CancellationToken cancellationToken);

    /// <summary>
    /// The default does nothing. Implementers override it only when they have cleanup to do when
    /// the wrapper is disposed.
    /// </summary>
    Task DisposeCore() => Task.CompletedTask;
}

public sealed class SingleThreadedHostedServiceWrapper<T>
    : SingleThreadedDisposable, IHostedService
    where T : ISingleThreadedHostedService
{
    private readonly ISingleThreadedHostedService _service;

    public SingleThreadedHostedServiceWrapper(TaskScheduler taskScheduler, T service)
        : base(taskScheduler)
    {
        _service = service;
    }

    public Task StartAsync(CancellationToken cancellationToken) => _taskScheduler.Run(async () =>
    {
        // The operation name is the type name plus the method, for example "MyService.StartAsync"
        // when T is MyService.
        using var _ = OpenTelemetryHelpers.StartOperation(OpenTelemetryHelpers.PerformanceActivitySource, typeof(T).Name + ".StartAsync");
        await _service.StartAsync(cancellationToken);
    });

    public Task StopAsync(CancellationToken cancellationToken) => _taskScheduler.Run(async () =>
    {
        using var _ = OpenTelemetryHelpers.StartOperation(OpenTelemetryHelpers.PerformanceActivitySource, typeof(T).Name + ".StopAsync");
        await _service.StopAsync(cancellationToken);
    });

    protected override Task DisposeAsyncCore() => _service.DisposeCore();
}

public static class SingleThreadedHostedServiceExtensions
{
    public static IServiceCollection AddHostedSingleton<THostedService>(this IServiceCollection services)
        where THostedService : class, ISingleThreadedHostedService
    {
        // The container builds the wrapper through its constructor, so it receives the same
        // singleton THostedService and a registered TaskScheduler. That scheduler must also be
        // registered.
        return services.AddSingleton<THostedService>()
            .AddHostedService<SingleThreadedHostedServiceWrapper<THostedService>>();
    }

    public static IServiceCollection AddHostedSingleton<TService, THostedImpl>(this IServiceCollection services)
        where TService : class
        where THostedImpl : class, ISingleThreadedHostedService, TService
    {
        // The instance is resolved as TService and cast back, so the hosted object is the same
        // singleton that consumers of TService receive.
        return services.AddSingleton<TService, THostedImpl>()
            .AddHostedService(s => new SingleThreadedHostedServiceWrapper<THostedImpl>(
                s.GetRequiredService<TaskScheduler>(), (THostedImpl)s.GetRequiredService<TService>()));
    }

    public static IServiceCollection AddHostedService<THostedService>(this IServiceCollection services,
        Func<IServiceProvider, THostedService> implementationFactory)
        where THostedService : class, ISingleThreadedHostedService
    {
        // The object made by the factory is not registered as its own service. Only the wrapper
        // holds it.
        return services.AddHostedService(s => new SingleThreadedHostedServiceWrapper<THostedService>(
            s.GetRequiredService<TaskScheduler>(), implementationFactory(s)));
    }
}
