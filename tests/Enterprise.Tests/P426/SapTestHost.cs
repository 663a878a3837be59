using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Enterprise.Tests.P112;
using Enterprise.Tests.P344;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Heatmap.Services;
using UiPath.TestManagementHub.Sap.Connector;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.Domain;
using UiPath.TestManagementHub.Sap.Connector.Persistence;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.Sap.Connector.Services.Impl;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace Enterprise.Tests.P426;

// Test helpers: the connector's services as the plug-in registers them, on a SQLite database in
// memory. The heatmap service, whose SAP calls need the SAP RFC library, and the app's own
// services (attachments, core connectors, feature flags, masking, maintenance) answer in memory
// and record what they are asked.

internal sealed class SapTestHost : IAsyncDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly List<RawMessage> _messages = new();

    public SapTestHost()
    {
        _connection.Open();
        var services = TmhTestServices.Create(mc => mc.AddMaps(typeof(SapConnector).Assembly));
        services.AddScoped(s => new SapConnectorDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddSingleton<IDataProtectionService, ReversingProtection>();
        services.AddTransient<ISapConfigurationService, SapConfigurationService>()
            .AddTransient<ISapConnectionService, SapConnectionService>()
            .AddTransient<ISapConnectorFactory, SapConnectorFactory>();
        services.AddSingleton<ITenantInfoService>(Tenants);
        services.AddSingleton(Fake<IMaintenanceStateCache>.Create((_, _) => Maintenance).Service);
        (var heatmap, Heatmap) = Fake<IHeatmapService>.Create((method, _) => method switch
        {
            "CreateOrUpdateAsync" => Task.FromResult(new List<HeatmapDto> { new() { ProjectId = ProjectId } }),
            "GetTransportDetailsAsync" => Task.FromResult(new List<SapTransportDetailsResponseDto> { new() }),
            "AnalyseTransportsAsync" => Task.FromResult(new List<SapAnalyseTransportResponseDto> { new() }),
            _ => Task.CompletedTask,
        });
        services.AddSingleton(heatmap);
        (var attachments, Attachments) = Fake<IAttachmentService>.Create((_, args) =>
            Task.FromResult(new AttachmentDto { Id = Guid.NewGuid(), FileName = ((UiPath.TestManagementHub.Attachment.Abstractions.Commands.CreateAttachment)args[0]).FileName }));
        services.AddSingleton<IServiceProxy<IAttachmentService>>(new ServiceProxy<IAttachmentService>(attachments));
        services.AddSingleton<IServiceProxy<IConnectorService>>(new ServiceProxy<IConnectorService>(Fake<IConnectorService>.Create((_, args) =>
            Task.FromResult<IEnumerable<ConnectorDto>>(CoreConnectors.Where(c => c.TypeAsString == (string)args[0]).ToList())).Service));
        services.AddSingleton(Fake<IFeatureFlagService>.Create((_, _) => FeatureEnabled).Service);
        services.AddSingleton<IMaskingService, PasswordMask>();

        Provider = services.BuildServiceProvider();
        Tasks = new InMemoryQueueStore<SapBackgroundTask>(new BackgroundTaskQueueConfig { QueueName = "T" });
        var unitsOfWork = new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy());
        var taskServices = new BackgroundTaskServices(new TestHandlerFactory(), unitsOfWork, new TaskServicesContextFactory(Provider), schedulerFactory: new CronSchedulerFactory(),
            unitOfWorkExecutionStrategy: new DefaultUnitOfWorkExecutionStrategy(unitsOfWork));
        var enabled = new BasicConfiguration { EnableBackgroundTasks = true };
        TaskService = new TmBackgroundTaskService<SapBackgroundTask>(Tasks, new TmBackgroundTaskRunnerService<SapBackgroundTask>(Tasks, taskServices, Accessor), taskServices,
            new OptionsMonitor(enabled));
        ((ServiceProvider)Provider).GetRequiredService<ISimpleServiceBus>().SubscribeToRawMessages(new Monitor(_messages));

        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<SapConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public IServiceProvider Provider { get; }
    public InMemoryQueueStore<SapBackgroundTask> Tasks { get; }
    public TmBackgroundTaskService<SapBackgroundTask> TaskService { get; }
    public TestTenantInfoService Tenants { get; } = new();
    public Fake<IHeatmapService> Heatmap { get; }
    public Fake<IAttachmentService> Attachments { get; }
    public MaintenanceModeState Maintenance { get; set; } = new();
    public bool FeatureEnabled { get; set; } = true;
    public List<ConnectorDto> CoreConnectors { get; } = new();
    public Guid TenantId { get; } = Guid.NewGuid();
    public Guid ProjectId { get; } = Guid.NewGuid();

    public IOperationContextAccessor Accessor => Provider.GetRequiredService<IOperationContextAccessor>();

    public IDisposable AsTenant() => Accessor.SetScoped(c => c.WithTenant(TenantId, "acme"));

    public async Task<SapConnectionEntity> AddConnectionAsync(string dataSource = "connectSapInstance", Guid? projectId = null, Guid? attachmentId = null)
    {
        using var scope = Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<SapConnectorDbContext>();
        var entity = new SapConnectionEntity
        {
            Id = Guid.NewGuid(), DataSource = dataSource, IPAddress = "127.0.0.1", SystemName = "ERP", SystemNumber = "00", Client = "100", Username = "ann",
            Password = "terces", PollingInterval = 3600, TimeUnit = "Seconds", TmProjectId = projectId ?? ProjectId, TenantId = TenantId, Token = Guid.NewGuid().ToString(),
            AttachmentId = attachmentId ?? Guid.Empty, FileName = attachmentId == null ? null : "old.csv",
        };
        db.Connections.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    public T Read<T>(Func<SapConnectorDbContext, T> query)
    {
        using var scope = Provider.CreateScope();
        return query(scope.ServiceProvider.GetRequiredService<SapConnectorDbContext>());
    }

    /// <summary>
    /// The messages of type T sent or published on the service bus, in order.
    /// </summary>
    public List<T> Messages<T>() => _messages.Where(m => m.MessageType == typeof(T).ToString())
        .Select(m => JsonConvert.DeserializeObject<T>(m.SerializedMessage)).ToList();

    public async ValueTask DisposeAsync()
    {
        await ((ServiceProvider)Provider).DisposeAsync();
        _connection.Dispose();
    }

    private sealed class ContextUnitsOfWork(SapConnectorDbContext context) : IUnitOfWorkProvider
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

    private sealed class PasswordMask : IMaskingService
    {
        public SettingDto Mask(SettingDto setting) => setting;

        public IEnumerable<UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldDto> Mask(IEnumerable<UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldDto> formFields) =>
            formFields.Select(f => f.Key == "password" ? f.SetValue("***") : f).ToList();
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
