using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P036;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Services.Impl;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.ServiceNow.Connector;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using TestExecutionDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace Enterprise.Tests.P391;

// Test helpers: the connector registered by its own plug-in initializer, as the program's host (not
// in the build) runs it, on a SQLite database in memory, with ServiceNow as a loopback server and
// the app's own services (capabilities, executions, logs, attachments, task queue) answered in memory.

internal sealed class ServiceNowTestHost : IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<RawMessage> _messages = new();
    private LoopbackHttpServer _serviceNow;

    public ServiceNowTestHost()
    {
        _connection.Open();
        var services = TmhTestServices.Create(mc => mc.AddMaps(typeof(ServiceNowConnector).Assembly));
        var plugin = new PluginBuilder(services, new DbContextOptionsBuilder().UseSqlite(_connection).Options);
        new ServiceNowPluginInitializer().Initialize(plugin);
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddSingleton<IDataProtectionService, ReversingProtection>();
        (var tasks, Tasks) = Fake<IBackgroundTaskService<ServiceNowBackgroundTask>>.Create((_, _) => Task.FromResult<IBackgroundTaskInfo>(null));
        services.AddSingleton(tasks);
        services.AddScoped<FluentValidation.IValidatorFactory, Validators>().AddScoped<IValidationService, FluentValidationService>();
        services.AddSingleton(Fake<IMaskingService>.Create((_, args) => args[0]).Service);
        Proxy<IConnectorCapabilityService>(services, (m, _) => m == "CheckConnectionCapabilityAsync" ? Task.FromResult(Capable) : Task.FromResult<IEnumerable<Guid>>(CapableConnections.ToList()));
        Proxy<IDefectAttachmentFacade>(services, (_, _) => Task.FromResult<IEnumerable<AttachmentContentDto>>(Attachments));
        Proxy<ITestExecutionQueryService>(services, (_, _) => Task.FromResult(Execution));
        Proxy<ITestCaseLogQueryService>(services, (_, _) => Task.FromResult<IEnumerable<TestCaseLogDto>>(Logs));
        Proxy<IOrchestratorSharedService>(services, (_, _) => Task.FromResult<TestExecutionIdWithFolderKeysDto>(null));

        Provider = services.BuildServiceProvider();
        ((ServiceProvider)Provider).GetRequiredService<ISimpleServiceBus>().SubscribeToRawMessages(new Monitor(_messages));
        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<ServiceNowConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public IServiceProvider Provider { get; }
    public Fake<IBackgroundTaskService<ServiceNowBackgroundTask>> Tasks { get; }
    public bool Capable { get; set; } = true;
    public List<Guid> CapableConnections { get; } = new();
    public List<AttachmentContentDto> Attachments { get; } = new();
    public TestExecutionDto Execution { get; set; }
    public List<TestCaseLogDto> Logs { get; } = new();
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();
    public string ServiceNowUrl => _serviceNow?.Url ?? "http://127.0.0.1:1";
    public List<(string Method, string PathAndQuery, string Authorization, string Body)> Requests { get; } = new();

    public IOperationContextAccessor Accessor => Provider.GetRequiredService<IOperationContextAccessor>();

    public IDisposable AsTenant() => Accessor.SetScoped(c => c.WithTenant(TenantId, "acme"));

    /// <summary>
    /// Serves ServiceNow's REST calls on loopback with the answer for each method and decoded path
    /// and query.
    /// </summary>
    public async Task ServeServiceNowAsync(Func<string, string, (int Status, string Json)> answer)
    {
        _serviceNow = await LoopbackHttpServer.StartAsync(async context =>
        {
            var body = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
            lock (Requests)
            {
                Requests.Add((context.Request.Method, context.Request.Path + context.Request.QueryString, context.Request.Headers.Authorization, body));
            }
            var (status, json) = answer(context.Request.Method, Uri.UnescapeDataString(context.Request.Path + context.Request.QueryString));
            context.Response.StatusCode = status;
            await context.Response.WriteAsync(json);
        });
    }

    public async Task<ServiceNowConnectionEntity> AddConnectionAsync(string defectType = "Defect")
    {
        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<ServiceNowConnectorDbContext>();
        var entity = new ServiceNowConnectionEntity
        {
            Id = Guid.NewGuid(), ServerUrl = ServiceNowUrl, UserName = "ann", Password = "terces", DefectType = defectType,
            Token = Guid.NewGuid().ToString(), TmProjectId = ProjectId, TenantId = TenantId,
        };
        db.Connections.Add(entity);
        await db.SaveChangesAsync();
        CapableConnections.Add(entity.Id);
        return entity;
    }

    public async Task AddAsync(object entity)
    {
        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<ServiceNowConnectorDbContext>();
        db.Add(entity);
        await db.SaveChangesAsync();
    }

    public T Read<T>(Func<ServiceNowConnectorDbContext, T> query)
    {
        using var scope = Provider.CreateScope();
        return query(scope.ServiceProvider.GetRequiredService<ServiceNowConnectorDbContext>());
    }

    /// <summary>
    /// Runs a service of the connector in a scope of its own, as a request or task would.
    /// </summary>
    public async Task RunAsync<T>(Func<T, Task> job)
    {
        using var tenant = AsTenant();
        using var scope = Provider.CreateScope();
        await job(scope.ServiceProvider.GetRequiredService<T>());
    }

    /// <summary>
    /// The messages of type T sent or published on the service bus, in order.
    /// </summary>
    public List<T> Messages<T>() => _messages.Where(m => m.MessageType == typeof(T).ToString())
        .Select(m => JsonConvert.DeserializeObject<T>(m.SerializedMessage)).ToList();

    public async ValueTask DisposeAsync()
    {
        if (_serviceNow != null)
        {
            await _serviceNow.DisposeAsync();
        }
        await ((ServiceProvider)Provider).DisposeAsync();
        _connection.Dispose();
    }

    private static void Proxy<T>(IServiceCollection services, Func<string, object[], object> answer) where T : class =>
        services.AddSingleton<IServiceProxy<T>>(new ServiceProxy<T>(Fake<T>.Create(answer).Service));

    /// <summary>
    /// What the program's plug-in loader does with the initializer's registrations: handlers,
    /// controllers and task handlers resolvable, the DbContext on the given options.
    /// </summary>
    private sealed class PluginBuilder(IServiceCollection services, DbContextOptions options) : IPluginBuilder
    {
        public IServiceCollection Services => services;

        public IPluginBuilder AddEventHandler<TEvent, THandler>() where TEvent : EventBase where THandler : class, IConnectorEventHandler<TEvent>
        {
            services.AddTransient<THandler>();
            return this;
        }

        public IPluginBuilder AddCommandHandler<TCommand, THandler>(string domain) where TCommand : DomainCommandBase where THandler : class, IConnectorCommandHandler<TCommand>
        {
            services.AddTransient<THandler>();
            return this;
        }

        public IPluginBuilder AddControllers(Assembly assembly)
        {
            foreach (var controller in assembly.GetTypes().Where(t => t.Name.EndsWith("Controller") && !t.IsAbstract))
            {
                services.AddTransient(controller);
            }
            return this;
        }

        public IPluginBuilder AddTokenAuthorization<TTokenCheckService>(string validTokenPolicy) where TTokenCheckService : ITokenCheckService => this;

        public IPluginBuilder AddDbContext<TDbContext>(Func<IContextPropertiesProvider, DbContextOptions, TDbContext> dbContextInstanceFactory) where TDbContext : DbContextBase
        {
            services.AddScoped(s => dbContextInstanceFactory(s.GetRequiredService<IContextPropertiesProvider>(), options));
            return this;
        }

        public IPluginBuilder AddHostedService<T>() where T : BackgroundService => this;

        public IPluginBuilder AddMapperProfile<TProfile>() where TProfile : Profile => this;

        public IPluginBuilder AddBackgroundTasks<TTask>(string tableName, string schemaName) where TTask : class, IBackgroundTaskInfo, new() => this;

        public void AddTaskHandler<T>() where T : class, IBackgroundTaskHandler => services.AddTransient<T>();
    }

    /// <summary>
    /// The program's units of work run on SQL Server; here each one saves the scope's SQLite context.
    /// </summary>
    private sealed class ContextUnitsOfWork(ServiceNowConnectorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = null) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => Create();
    }

    private sealed class Validators(IServiceProvider services) : FluentValidation.IValidatorFactory
    {
        public FluentValidation.IValidator<T> GetValidator<T>() => services.GetService<FluentValidation.IValidator<T>>();
        public FluentValidation.IValidator GetValidator(Type type) => (FluentValidation.IValidator)services.GetService(typeof(FluentValidation.IValidator<>).MakeGenericType(type));
    }

    private sealed class ReversingProtection : IDataProtectionService
    {
        public Task<string> ProtectAsync(string plainText) => Task.FromResult(new string(plainText.Reverse().ToArray()));
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(new string(protectedString.Reverse().ToArray()));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) => throw new NotSupportedException();
    }

    private sealed class Monitor(List<RawMessage> messages) : IHandle<RawMessage>
    {
        public Task Handle(RawMessage message)
        {
            messages.Add(message);
            return Task.CompletedTask;
        }
    }
}
