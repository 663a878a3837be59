/*
 * Receives service-bus commands about external test sets, drops those that do not concern
 * Orchestrator or carry nothing to act on, and hands the rest to services resolved per command.
 * Invalidation of linked test sets goes to ILinkedTestSetService, while execution, re-execution,
 * creation and deletion go to IOrchestratorFacade. Each handler is independent and shares only the
 * scope factory, so commands can arrive in any order. Subscribing and unsubscribing are exposed
 * through ISubscriberRegistrar and run the base class logic.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.ProcessManager;

public class ExternalTestSetsProcessManager :
    BaseProcessManager,
    ISubscriberRegistrar,
    ICommandHandler<StartExecuteExternal>,
    ICommandHandler<SynchronizeExternalTestSets>,
    ICommandHandler<DeleteExternalTestSet>,
    ICommandHandler<CreateAndExecuteTestSet>,
    ICommandHandler<StartReExecution>
{
    /// <summary>
    /// Each handler opens its own scope from this factory, so the services it resolves live only
    /// for that one command and are disposed when the handler's using declaration ends.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public ExternalTestSetsProcessManager(
        ISimpleServiceBus simpleServiceBus,
        IServiceScopeFactory serviceScopeFactory) : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    public async Task Handle(SynchronizeExternalTestSets command)
    {
        // Only ids whose Source is Orchestrator are kept; if a command lists three ids and one of
        // them has that source, only that one id is invalidated.
        var externalTestSetIds = command.ExternalTestSetIds.Where(ts => ts.Source == Source.Orchestrator).Select(ts => ts.Id).ToArray();
        if (!externalTestSetIds.Any())
        {
            return;
        }

        using var scope = _serviceScopeFactory.CreateScope();
        var linkedTestSetService = scope.ServiceProvider.GetRequiredService<ILinkedTestSetService>();
        await linkedTestSetService.InvalidateLinkedTestSetsAsync(externalTestSetIds);
    }

    public async Task Handle(StartExecuteExternal command)
    {
        // An ExternalTestSetId equal to its type's default value also makes the command a no-op,
        // so the facade never sees an unset id.
        if (command.Source != Source.Orchestrator || command.ExternalTestSetId == default)
        {
            // we are only handling commands from Test Manager
            return;
        }

        using var scope = _serviceScopeFactory.CreateScope();
        var orchestratorFacade = scope.ServiceProvider.GetRequiredService<IOrchestratorFacade>(); ;
        await orchestratorFacade.StartExecuteExternalAsync(command);
    }

    public async Task Handle(CreateAndExecuteTestSet command)
    {
        // Returning here, before a scope is created, means an empty command resolves no services
        // and makes no facade call.
        if (!command.TestCases.Any())
        {
            // no test cases
            return;
        }

        using var scope = _serviceScopeFactory.CreateScope();
        var orchestratorFacade = scope.ServiceProvider.GetRequiredService<IOrchestratorFacade>(); ;
        await orchestratorFacade.CreateAndExecuteTestSetAsync(command);
    }

    public async Task Handle(StartReExecution command)
    {
        if (!command.AutomationIdReExecutions.Any())
        {
            // nothing to re-execute
            return;
        }

        using var scope = _serviceScopeFactory.CreateScope();
        var orchestratorFacade = scope.ServiceProvider.GetRequiredService<IOrchestratorFacade>(); ;
        await orchestratorFacade.StartReExecutionAsync(command);
    }

    public async Task Handle(DeleteExternalTestSet command)
    {
        if (command.Source != Source.Orchestrator || command.ExternalTestSetId == default)
        {
            // we are only handling commands from Test Manager
            return;
        }

        using var scope = _serviceScopeFactory.CreateScope();
        var orchestratorFacade = scope.ServiceProvider.GetRequiredService<IOrchestratorFacade>(); ;
        await orchestratorFacade.DeleteExternalTestSetAsync(command);
    }

    /// <summary>
    /// These explicit interface members forward to the base class methods and are reachable only
    /// through an ISubscriberRegistrar reference.
    /// </summary>
    void ISubscriberRegistrar.StartSubscribing()
        => base.StartSubscribing();

    void ISubscriberRegistrar.StopSubscribing()
        => base.StopSubscribing();
}
