using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Enterprise.Tests.P444;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Reporting;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Persistence;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;

namespace Enterprise.Tests.P051;

/// <summary>
/// The reporting services as the web program registers them (AddReporting, its mapping profile and
/// its DbContext), over SQLite in memory; the handlers subscribe to the bus as the program starts
/// them, and queued background tasks are kept.
/// </summary>
internal sealed class ReportingTestHost : IDisposable
{
    private readonly string _connectionString = $"Data Source=p051-{Guid.NewGuid()};Mode=Memory;Cache=Shared";
    private readonly SqliteConnection _connection;

    public ReportingTestHost(Action<IServiceCollection> configure = null)
    {
        _connection = new SqliteConnection(_connectionString);
        _connection.Open();
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Database:ConnectionStrings:TestManagementHub"] = "Server=unused",
        }).Build();

        var services = TmhTestServices.Create(ReportingServiceProviderSetup.AddMappingProfiles);
        services.AddReporting(configuration);
        ReportingServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_connectionString).Options);
        services.AddSingleton<IUnitOfWorkProvider>(s => new AttachmentTestHost.SqliteAppUnitOfWorkProvider(_connectionString, s.GetRequiredService<IContextPropertiesProvider>()));
        services.AddSingleton<IBackgroundTaskService<ReportingBackgroundTask>>(AttachmentTestHost.Fake<IBackgroundTaskService<ReportingBackgroundTask>>((method, args) =>
        {
            Queued.Add((method.GetGenericArguments()[0], args[0]));
            return Task.FromResult<IBackgroundTaskInfo>(new ReportingBackgroundTask());
        }));
        configure?.Invoke(services);
        Services = services.BuildServiceProvider();
        Services.GetRequiredService<ReportingDbContext>().Database.EnsureCreated();
        foreach (var handler in Services.GetServices<ISubscriberRegistrar>())
        {
            handler.StartSubscribing();
        }
        Bus = Services.GetRequiredService<ISimpleServiceBus>();
        Accessor = Services.GetRequiredService<IOperationContextAccessor>();
    }

    public IServiceProvider Services { get; }

    public ISimpleServiceBus Bus { get; }

    public IOperationContextAccessor Accessor { get; }

    public List<(Type Handler, object Args)> Queued { get; } = new();

    public Task Publish<T>(T message) where T : IEvent => Bus.Publish<T>(message);

    public T Get<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    public void Dispose() => _connection.Dispose();
}
