/*
 * Keeps linked test sets in step with test set events. A created event is acted on only if it
 * comes from Orchestrator with an external test set id; it is mapped to a command that records the
 * test management test set id on the link. An updated event looks up links by its Orchestrator
 * test set keys and, if any exist, queues a background task to sync test case assignments. A
 * deleted event is passed whole to the linked test set facade. Each handler resolves its services
 * from its own DI scope.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Orchestrator.BackgroundServices;
using TestSetDeleted = UiPath.TestManagementHub.Orchestrator.Abstractions.Events.TestSetDeleted;
using TestSetUpdated = UiPath.TestManagementHub.Orchestrator.Abstractions.Events.TestSetUpdated;


namespace UiPath.TestManagementHub.Orchestrator.Handlers;

/// <summary>
/// The using aliases at the top bind TestSetUpdated and TestSetDeleted to the Orchestrator event
/// types.
/// </summary>
public class TestSetHandler : BaseEventHandler,
    IHandle<TestSetCreated>,
    IHandle<TestSetUpdated>,
    IHandle<TestSetDeleted>
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IMapper _mapper;
    private readonly ILogger<TestSetHandler> _logger;

    public TestSetHandler(
        ISimpleServiceBus simpleServiceBus, 
        IServiceScopeFactory serviceScopeFactory, 
        IMapper mapper, 
        ILogger<TestSetHandler> logger) : base(simpleServiceBus)
    {
        // Null dependencies are rejected here; the service bus is passed straight to the base
        // class.
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task Handle(TestSetCreated eventData)
    {
        _logger.LogInformation($"Received {nameof(TestSetCreated)} event: {eventData}");
        
        // Any other source, or a missing external id, leaves no link to update, so the event is
        // dropped.
        if (eventData.Source != Source.Orchestrator || eventData.ExternalTestSetId == null)
            return;
        
        using var scope = _serviceScopeFactory.CreateScope();

        var linkedTestSetService = scope.ServiceProvider.GetService<ILinkedTestSetService>();

        var operationContextAccessor = scope.ServiceProvider.GetService<IOperationContextAccessor>();

        // The command is mapped from the event and passed through UseCommandContext with the
        // scope's operation context accessor before it is sent.
        var updateCmd = _mapper
            .Map<UpdateLinkedTestSetTmTestSetId>(eventData)
            .UseCommandContext(operationContextAccessor);
        
        await linkedTestSetService.UpdateTmTestSetIdAsync(updateCmd);
    }

    public async Task Handle(TestSetUpdated message)
    {
        _logger.LogInformation($"Received {nameof(TestSetUpdated)} event: {message}");

        using var scope = _serviceScopeFactory.CreateScope();

        var linkedTestSetService = scope.ServiceProvider.GetRequiredService<ILinkedTestSetService>();
        var linkedTestSets = await linkedTestSetService.GetByOrchestratorTestSetKeysAsync(message.TestSetKeys());

        // With no linked test sets, no background task is queued.
        if (!linkedTestSets.Any())
        {
            return;
        }

        var taskService = scope.ServiceProvider.GetRequiredService<IBackgroundTaskService<OrchestratorBackgroundTask>>();

        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();

        // The task arguments are mapped from the whole message, not from the links just found;
        // those links only decide whether to queue.
        var args = _mapper.Map<TestSetTestCaseAssignmentsSyncArgs>(message);
        // The generic argument picks TestSetsTestCaseAssignmentsTaskHandler. The task carries the
        // message's correlation id and the operation context's TenantKey as tenant.
        await taskService.EnqueueAsync<TestSetsTestCaseAssignmentsTaskHandler>(args, new BackgroundTaskOptions
        {
            CorrelationId = message.CorrelationId,
            TenantId = operationContextAccessor.OperationContext.TenantKey
        });
    }

    public async Task Handle(TestSetDeleted message)
    {
        _logger.LogInformation($"Received {nameof(TestSetDeleted)} event: {message}");
        
        using var scope = _serviceScopeFactory.CreateScope();
        var linkedTestSetFacade = scope.ServiceProvider.GetRequiredService<ILinkedTestSetFacade>();
        
        // All delete handling is done in the facade, which gets the whole message.
        await linkedTestSetFacade.DeleteTestSet(message);
    }
}
