using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.AISolutions;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Persistence;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;

namespace Enterprise.Tests.P339;

/// <summary>
/// An interface whose calls go to one function; what the test does not answer throws.
/// </summary>
public class Stub<T> : DispatchProxy where T : class
{
    private Func<MethodInfo, object[], object> _handler;

    public static T Of(Func<MethodInfo, object[], object> handler)
    {
        var proxy = Create<T, Stub<T>>();
        ((Stub<T>)(object)proxy)._handler = handler;
        return proxy;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args) => _handler(targetMethod, args);
}

/// <summary>
/// The task queue of the AI solutions: queued tasks are recorded, and the live-task count of a
/// correlation id is what the test sets.
/// </summary>
public class RecordingTaskQueue
{
    public ConcurrentQueue<(string Handler, object Args, BackgroundTaskOptions Options)> Queued { get; } = new();
    public Dictionary<Guid, BackgroundTaskCount> Counts { get; } = new();

    public IBackgroundTaskService<AISolutionsBackgroundTask> Service => Stub<IBackgroundTaskService<AISolutionsBackgroundTask>>.Of((method, args) =>
    {
        switch (method.Name)
        {
            case nameof(IBackgroundTaskService.EnqueueAsync):
                Queued.Enqueue((method.GetGenericArguments()[0].Name, args[0], (BackgroundTaskOptions)args[1]));
                return Task.FromResult<IBackgroundTaskInfo>(new AISolutionsBackgroundTask());
            case nameof(IBackgroundTaskService.GetTaskCountByCorrelationIdAsync):
                return Task.FromResult(Counts.GetValueOrDefault((Guid)args[0]) ?? new BackgroundTaskCount());
            default:
                throw new NotSupportedException(method.Name);
        }
    });
}

/// <summary>
/// The LLM gateway: answers every request with the set reply and keeps the requests.
/// </summary>
public class GatewayReplies : HttpMessageHandler
{
    public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new();
    public Func<HttpResponseMessage> Reply { get; set; }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add((request, await request.Content.ReadAsStringAsync(cancellationToken)));
        return Reply();
    }

    public static HttpResponseMessage ChatReply(string content) => new(HttpStatusCode.OK)
    {
        Content = new StringContent(new Newtonsoft.Json.Linq.JObject
        {
            ["choices"] = new Newtonsoft.Json.Linq.JArray { new Newtonsoft.Json.Linq.JObject { ["message"] = new Newtonsoft.Json.Linq.JObject { ["content"] = content } } }
        }.ToString())
    };
}

/// <summary>
/// A command handler that keeps what is sent to it.
/// </summary>
public class Recorder<T> : ICommandHandler<T> where T : ICommand
{
    public List<T> Messages { get; } = new();

    public Task Handle(T message)
    {
        Messages.Add(message);
        return Task.CompletedTask;
    }
}

/// <summary>
/// The program's units of work open their own context of the service's database on SQL Server;
/// here each one gets a context on the test's SQLite connection, current until it is disposed, as
/// the services expect.
/// </summary>
public sealed class SqliteUnitOfWorkProvider(Func<DbContext> newContext) : IUnitOfWorkProvider
{
    private readonly AsyncLocal<IUnitOfWork> _current = new();

    public IUnitOfWork Current => _current.Value;

    public IUnitOfWork Create(IUnitOfWorkOptions options = null)
    {
        var outer = _current.Value;
        var unitOfWork = new NoOpUnitOfWork(outer == null ? newContext() : ((IAppUnitOfWork)outer).GetDbContext<AISolutionsDbContext>());
        unitOfWork.Disposed += (_, _) => _current.Value = outer;
        _current.Value = unitOfWork;
        return unitOfWork;
    }

    public IUnitOfWork Create(TransactionOption transactionOption) => Create();
}

/// <summary>
/// The AI solutions as the web program registers them (AddAISolutions, AddMappingProfiles,
/// AddDbContext and their settings), on an in-memory SQLite database; the task queue and the
/// gateway's network are the test's.
/// </summary>
public sealed class AISolutionsTestHost : IDisposable
{
    public const string ModelName = "gpt-4";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public AISolutionsTestHost(Action<IServiceCollection> configure = null, bool platformJoined = true)
    {
        _connection.Open();
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Database:ConnectionStrings:TestManagementHub"] = "Server=unused",
            ["Orchestrator:ClientId"] = "tm",
        }).Build();

        var services = TmhTestServices.Create(AISolutionsServiceProviderSetup.AddMappingProfiles);
        services.AddAISolutions(configuration);
        AISolutionsServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(_connection).Options);

        services.AddSingleton(Options.Create(new AISolutionsConfiguration { AIGenerateTestCaseModelName = ModelName }));
        services.AddSingleton(Options.Create(new LlmGatewayConfiguration
        {
            BaseUri = "https://llm.test/gateway/",
            DefaultAIModelName = ModelName,
            MaxRetryCount = 0,
            Models = [new AIModelDto { Name = ModelName, UrlFragments = ["openai", "chat"], QueryParams = ["api-version=1"], Timeout = 20, Temperature = 0.2f }],
        }));
        services.AddSingleton(Options.Create(new PlatformConfiguration { IntegrationEnabled = platformJoined }));
        services.AddSingleton(Options.Create(new BasicConfiguration { FrontendUrl = "https://tm.test" }));
        services.AddSingleton(Options.Create(new IdentityServerConfiguration { Authority = "https://cloud.test/identity" }));
        services.AddHttpContextAccessor();
        services.AddScoped<IApplicationRoutingService, ApplicationRoutingService>();

        services.AddSingleton<IUnitOfWorkProvider>(s => new SqliteUnitOfWorkProvider(() =>
            new AISolutionsDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options)));
        services.AddSingleton(Tasks.Service);
        services.AddHttpClient("LlmGatewayClient").ConfigurePrimaryHttpMessageHandler(() => Gateway);
        configure?.Invoke(services);

        Services = services.BuildServiceProvider();
        Services.GetRequiredService<AISolutionsDbContext>().Database.EnsureCreated();
        foreach (var subscriber in Services.GetServices<ISubscriberRegistrar>())
        {
            subscriber.StartSubscribing();
        }

        Services.GetRequiredService<ISimpleServiceBus>().Subscribe<SendNotification>(Notifications);
    }

    public RecordingTaskQueue Tasks { get; } = new();
    public GatewayReplies Gateway { get; } = new();
    public Recorder<SendNotification> Notifications { get; } = new();
    public ServiceProvider Services { get; }

    public void Dispose()
    {
        Services.Dispose();
        _connection.Dispose();
    }
}
