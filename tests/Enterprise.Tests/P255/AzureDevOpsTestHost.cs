using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P079;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Enterprise.Tests.P344;
using FluentValidation;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.AzureDevOps.Connector;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Services.Impl;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;

namespace Enterprise.Tests.P255;

// Test helpers: the connector's services as its plugin initializer registers them in the program's
// host, on a SQLite database in memory, with Azure DevOps answered in process
// and the app's own services (capabilities, attachments, test manager, orchestrator) in memory.

internal sealed class AzureDevOpsTestHost : IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<RawMessage> _messages = new();

    public AzureDevOpsTestHost()
    {
        _connection.Open();
        var services = TmhTestServices.Create();
        var plugin = new JiraTestHost.Builder(services, _connection);
        new AzureDevOpsPluginInitializer().Initialize(plugin);
        services.AddSingleton(new MapperConfiguration(mc => plugin.Profiles.ForEach(p => mc.AddProfile(p))).CreateMapper());
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddSingleton<IHttpClientFactory>(AzureDevOps);
        services.AddSingleton<IDataProtectionService, ReversingProtection>();
        services.AddScoped<IValidationService>(s => new FluentValidationService(new Validators(s)));
        services.AddSingleton<IMaskingService, TokenMask>();
        services.AddSingleton<IServiceProxy<IConnectorCapabilityService>>(new ServiceProxy<IConnectorCapabilityService>(Fake<IConnectorCapabilityService>.Create((method, _) =>
            method == "CheckConnectionCapabilityAsync" ? Task.FromResult(Capable) : Task.FromResult<IEnumerable<Guid>>(CapableConnections.ToList())).Service));
        services.AddSingleton<IServiceProxy<IDefectAttachmentFacade>>(new ServiceProxy<IDefectAttachmentFacade>(Fake<IDefectAttachmentFacade>.Create((_, _) =>
            Task.FromResult<IEnumerable<AttachmentContentDto>>(Attachments)).Service));
        services.AddSingleton<IServiceProxy<ITestExecutionQueryService>>(_ => new ServiceProxy<ITestExecutionQueryService>(TestExecutions));
        services.AddSingleton<IServiceProxy<ITestCaseLogQueryService>>(_ => new ServiceProxy<ITestCaseLogQueryService>(TestCaseLogs));
        services.AddSingleton<IServiceProxy<IOrchestratorSharedService>>(_ => new ServiceProxy<IOrchestratorSharedService>(Orchestrator));

        Provider = services.BuildServiceProvider();
        Tasks = new InMemoryQueueStore<AzureDevOpsBackgroundTask>(new BackgroundTaskQueueConfig { QueueName = "T" });
        var unitsOfWork = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy());
        var taskServices = new BackgroundTaskServices(new TestHandlerFactory(), unitsOfWork, new TaskServicesContextFactory(Provider), schedulerFactory: new CronSchedulerFactory(),
            unitOfWorkExecutionStrategy: new DefaultUnitOfWorkExecutionStrategy(unitsOfWork));
        TaskService = new TmBackgroundTaskService<AzureDevOpsBackgroundTask>(Tasks, new TmBackgroundTaskRunnerService<AzureDevOpsBackgroundTask>(Tasks, taskServices, Accessor), taskServices,
            new OptionsMonitor(new BasicConfiguration { EnableBackgroundTasks = true }));
        Provider.GetRequiredService<ISimpleServiceBus>().SubscribeToRawMessages(new Monitor(_messages));

        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AzureDevOpsConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public ServiceProvider Provider { get; }
    public InMemoryQueueStore<AzureDevOpsBackgroundTask> Tasks { get; }
    public TmBackgroundTaskService<AzureDevOpsBackgroundTask> TaskService { get; }
    public AzureDevOpsServer AzureDevOps { get; } = new();
    public bool Capable { get; set; } = true;
    public List<Guid> CapableConnections { get; } = new();
    public List<AttachmentContentDto> Attachments { get; } = new();
    public ITestExecutionQueryService TestExecutions { get; set; }
    public ITestCaseLogQueryService TestCaseLogs { get; set; }
    public IOrchestratorSharedService Orchestrator { get; set; }
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();

    public IOperationContextAccessor Accessor => Provider.GetRequiredService<IOperationContextAccessor>();

    /// <summary>
    /// Runs as a request of the test's tenant would.
    /// </summary>
    public IDisposable AsTenant() => Accessor.SetScoped(c => c.WithTenant(TenantId, "acme"));

    public T Create<T>(params object[] arguments) => ActivatorUtilities.CreateInstance<T>(Provider, arguments);

    /// <summary>
    /// The messages of type T sent or published on the service bus, in order.
    /// </summary>
    public List<T> Messages<T>() => _messages.Where(m => m.MessageType == typeof(T).ToString())
        .Select(m => JsonConvert.DeserializeObject<T>(m.SerializedMessage)).ToList();

    public T Read<T>(Func<AzureDevOpsConnectorDbContext, T> query)
    {
        using var scope = Provider.CreateScope();
        return query(scope.ServiceProvider.GetRequiredService<AzureDevOpsConnectorDbContext>());
    }

    public async Task<TEntity> AddAsync<TEntity>(TEntity entity) where TEntity : class
    {
        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AzureDevOpsConnectorDbContext>();
        db.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    public async ValueTask DisposeAsync()
    {
        await Provider.DisposeAsync();
        _connection.Dispose();
    }

    /// <summary>
    /// Azure DevOps answered in process: each request is recorded and answered by the function of
    /// its method, path (with query) and body that the test sets.
    /// </summary>
    internal sealed class AzureDevOpsServer : HttpMessageHandler, IHttpClientFactory
    {
        public const string Url = "https://dev.azure.example/org";

        public Func<string, string, string, (HttpStatusCode Status, string Json)> Answer { get; set; } = (_, _, _) => (HttpStatusCode.OK, "{}");

        public List<(string Method, string Path, string Authorization, string Body)> Requests { get; } = new();

        public HttpClient CreateClient(string name) => new(this, false);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            var path = Uri.UnescapeDataString(request.RequestUri!.PathAndQuery);
            var authorization = request.Headers.Authorization == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers.Authorization.Parameter!));
            lock (Requests)
            {
                Requests.Add((request.Method.Method, path, authorization, body));
            }
            var (status, json) = Answer(request.Method.Method, path, body);
            return new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json"), RequestMessage = request };
        }
    }

    /// <summary>
    /// The program's units of work run on SQL Server; here each one saves the scope's SQLite context.
    /// </summary>
    private sealed class ContextUnitsOfWork(AzureDevOpsConnectorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = null) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => Create();
    }

    private sealed class ReversingProtection : IDataProtectionService
    {
        public Task<string> ProtectAsync(string plainText) => Task.FromResult(new string(plainText.Reverse().ToArray()));
        public Task<string> UnprotectAsync(string protectedString) => Task.FromResult(new string(protectedString.Reverse().ToArray()));
        public Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption) => throw new NotSupportedException();
    }

    /// <summary>
    /// The validators registered for a command type, as the program's validator factory finds them.
    /// </summary>
    private sealed class Validators(IServiceProvider services) : IValidatorFactory
    {
        public IValidator<T> GetValidator<T>() => services.GetService<IValidator<T>>();
        public IValidator GetValidator(Type type) => (IValidator)services.GetService(typeof(IValidator<>).MakeGenericType(type));
    }

    /// <summary>
    /// Shows a stored token as the mask that the configuration form sends back unchanged.
    /// </summary>
    private sealed class TokenMask : IMaskingService
    {
        public UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.SettingDto Mask(UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.SettingDto setting) => setting;

        public IEnumerable<FormFieldDto> Mask(IEnumerable<FormFieldDto> formFields) =>
            formFields.Select(f => f.Key == "personalAccessToken" ? f.SetValue("***") : f).ToList();
    }

    private sealed class Monitor(List<RawMessage> messages) : UiPath.TestManagementHub.Common.Messaging.IHandle<RawMessage>
    {
        public Task Handle(RawMessage message)
        {
            messages.Add(message);
            return Task.CompletedTask;
        }
    }

    private sealed class OptionsMonitor(BasicConfiguration value) : IOptionsMonitor<BasicConfiguration>
    {
        public BasicConfiguration CurrentValue => value;
        public BasicConfiguration Get(string name) => value;
        public IDisposable OnChange(Action<BasicConfiguration, string> listener) => null;
    }
}
