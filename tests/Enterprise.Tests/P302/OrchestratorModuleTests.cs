using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Messaging.Abstractions;
using UiPath.TestManagementHub.Orchestrator;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.BackgroundServices;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.Orchestrator.ProcessManager;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using Xunit;
using TmSource = UiPath.TestManagementHub.TestManagement.Abstractions.Enums.Source;

namespace Enterprise.Tests.P302;

public class MessageProcessorTests
{
    private sealed class Received<T> : IHandle<T> where T : IEvent
    {
        public List<T> Events { get; } = new();

        public Task Handle(T message)
        {
            Events.Add(message);
            return Task.CompletedTask;
        }
    }

    private static (MessageProcessor processor, ISimpleServiceBus bus, IOperationContextAccessor context) Create()
    {
        var bus = SimpleServiceBusImpl.CreateSimpleServiceBus();
        var mapper = new MapperConfiguration(OrchestratorServiceProviderSetup.AddMappingProfiles).CreateMapper();
        var context = new OperationContextAccessor();
        return (new MessageProcessor(bus, mapper, context, NullLogger<MessageProcessor>.Instance), bus, context);
    }

    [Fact]
    public async Task A_streamed_test_case_result_is_published_as_a_finished_execution_with_the_operation_correlation_id()
    {
        var (processor, bus, context) = Create();
        var finished = new Received<TestCaseExecutionFinished>();
        bus.Subscribe<TestCaseExecutionFinished>(finished);
        var correlationId = Guid.NewGuid();
        context.OperationContext.WithCorrelationId(correlationId);
        var jobKey = Guid.NewGuid();

        await processor.ProcessMessage(new EventWrapper
        {
            EventName = EventTypes.TestCaseExecutionFailed,
            EventContent = JsonConvert.SerializeObject(new { Id = 42, JobKey = jobKey, Status = "Failed", ExecutionOrder = 3 }),
        }, CancellationToken.None);

        var published = Assert.Single(finished.Events);
        Assert.Equal(42, published.TestCaseExecutionId);
        Assert.Equal(jobKey, published.JobKey);
        Assert.Equal(TestExecutionStatus.Failed, published.Status);
        Assert.Equal(3, published.ExecutionOrder);
        Assert.Equal(correlationId, published.CorrelationId);
    }

    [Fact]
    public async Task Ledger_test_sets_become_folder_events_and_unknown_event_names_are_skipped()
    {
        var (processor, bus, _) = Create();
        var updated = new Received<TestSetUpdated>();
        bus.Subscribe<TestSetUpdated>(updated);
        var key = Guid.NewGuid();

        await processor.ProcessMessage(new EventWrapper
        {
            EventName = EventTypes.TestSetUpdated,
            EventContent = JsonConvert.SerializeObject(new { Id = 7, Key = key, OrganizationUnitId = 11, SourceType = 1 }),
        }, CancellationToken.None);
        await processor.ProcessMessage(new EventWrapper { EventName = "queueitem.added", EventContent = "{}" }, CancellationToken.None);

        var published = Assert.Single(updated.Events);
        Assert.Equal(7, published.TestSetId);
        Assert.Equal(key, published.TestSetKey);
        Assert.Equal(11, published.FolderId);
    }
}

public class ExternalTestSetsProcessManagerTests
{
    private sealed class RecordingLinkedTestSetService : ILinkedTestSetService
    {
        public List<Guid[]> Invalidated { get; } = new();

        public Task InvalidateLinkedTestSetsAsync(params Guid[] ids)
        {
            Invalidated.Add(ids);
            return Task.CompletedTask;
        }

        public Task<IList<LinkedTestSetWithFolderDto>> GetAllAsync() => throw new NotSupportedException();
        public Task<LinkedTestSetWithFolderDto> GetByIdAsync(Guid id) => throw new NotSupportedException();
        public Task<LinkedTestSetDto> GetByProjectAndOrchestratorTestSetKeysAsync(Guid projectId, TestSetKeysDto testSetKeys) => throw new NotSupportedException();
        public Task<IEnumerable<LinkedTestSetDto>> GetByOrchestratorTestSetKeysAsync(TestSetKeysDto testSetKeys) => throw new NotSupportedException();
        public Task<LinkedTestSetDto> CreateAsync(CreateLinkedTestSet createCmd) => throw new NotSupportedException();
        public Task<LinkedTestSetDto> UpdateAsync(UpdateLinkedTestSet updateCmd) => throw new NotSupportedException();
        public Task<LinkedTestSetDto> UpdateTmTestSetIdAsync(UpdateLinkedTestSetTmTestSetId updateCmd) => throw new NotSupportedException();
        public Task<LinkedTestSetDto> UpdateAsDeletedAsync(UpdateAsDeletedLinkedTestSet updateCmd) => throw new NotSupportedException();
        public Task DeleteAsync(DeleteLinkedTestSet deleteCmd) => throw new NotSupportedException();
    }

    [Fact]
    public async Task Synchronizing_external_test_sets_invalidates_only_the_automation_server_links()
    {
        var linkedTestSets = new RecordingLinkedTestSetService();
        var provider = new ServiceCollection().AddSingleton<ILinkedTestSetService>(linkedTestSets).BuildServiceProvider();
        var bus = SimpleServiceBusImpl.CreateSimpleServiceBus();
        var manager = new ExternalTestSetsProcessManager(bus, provider.GetRequiredService<IServiceScopeFactory>());
        ((ISubscriberRegistrar)manager).StartSubscribing();
        var orchestratorLink = Guid.NewGuid();

        await bus.Send(new SynchronizeExternalTestSets
        {
            ExternalTestSetIds = new[] { (orchestratorLink, TmSource.Orchestrator), (Guid.NewGuid(), TmSource.ThirdParty) },
        });
        await bus.Send(new SynchronizeExternalTestSets { ExternalTestSetIds = new[] { (Guid.NewGuid(), TmSource.Studio) } });

        var ids = Assert.Single(linkedTestSets.Invalidated);
        Assert.Equal(new[] { orchestratorLink }, ids);
    }
}

public class ExecutionSyncContextTests
{
    [Fact]
    public void The_tenant_sync_context_set_for_a_batch_reaches_nested_scopes_and_ends_with_its_scope()
    {
        var accessor = new OperationContextAccessor();
        var tenantId = Guid.NewGuid();
        var syncContext = new TenantOrchestratorExecutionSyncContext();
        syncContext.TenantSynchronizationContext[tenantId] = new OrchestratorExecutionSyncContext();

        using (accessor.SetScoped(ctx => ctx.WithTenantExecutionSyncContext(syncContext)))
        {
            using (accessor.SetScoped(ctx => ctx.WithTenant(tenantId, "tenant")))
            {
                Assert.Same(syncContext.TenantSynchronizationContext[tenantId], accessor.OperationContext.GetExecutionSyncContext());
            }
        }

        Assert.Null(accessor.OperationContext.GetTenantExecutionSyncContext());
        Assert.Null(((OperationContext)null).WithTenantExecutionSyncContext(syncContext));
    }
}

public class TenantPollingTests
{
    [Fact]
    public async Task A_tenant_whose_poll_fails_does_not_stop_the_others_from_being_polled()
    {
        var tenants = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
        var accessor = new OperationContextAccessor();
        var polled = new List<Guid>();
        var services = new ServiceCollection()
            .AddSingleton<IOperationContextAccessor>(accessor)
            .AddSingleton(Enterprise.Tests.P007.Proxy.Of<IOrchestratorFacade>(_ =>
            {
                var tenant = accessor.OperationContext.TenantKey.Value;
                polled.Add(tenant);
                return tenant == tenants[0] ? Task.FromException(new HttpRequestException("unreachable")) : Task.CompletedTask;
            }))
            .AddSingleton<IServiceProxy<ITenantService>>(new ServiceProxy<ITenantService>(
                Enterprise.Tests.P007.Proxy.Of<ITenantService>(_ =>
                    Task.FromResult<IList<TenantDto>>(tenants.Select(id => new TenantDto(id, "tenant", Guid.NewGuid(), "account")).ToList()))))
            .AddSingleton<ITmhTelemetry>(new Enterprise.Tests.P254.ServiceFacadeTests.Telemetry())
            .AddSingleton(Enterprise.Tests.P007.Proxy.Of<IContextPropertiesProvider>(_ => null))
            .AddSingleton(Enterprise.Tests.P007.Proxy.Of<IAggregatedConfigService>(_ => null))
            .AddSingleton<IUnitOfWorkProvider>(new UnitOfWorkProvider(SqliteFactory.Instance, () => new DbTransactionStrategy()))
            .BuildServiceProvider();
        var maintenance = Enterprise.Tests.P007.Proxy.Of<IMaintenanceStateCache>(_ => MaintenanceModeState.None);
        var service = new TestSetsSyncService(NullLogger<TestSetsSyncService>.Instance,
            services.GetRequiredService<IServiceScopeFactory>(), maintenance, Options.Create(new BasicConfiguration()), Options.Create(new PlatformConfiguration()));

        await service.ExecuteAsync(new TestSetsSyncArgs(), null);

        Assert.Equal(tenants, polled);
    }
}
