/*
 * Fans out domain events from the service bus to every connector plugin handler registered for the
 * event type. The events cover connector, requirement, test case, test case log and test execution
 * changes, plus Orchestrator execution sync. Each Handle overload only forwards to the generic
 * HandleInternal. HandleInternal asks the plugin manager for handler types and runs them one after
 * another, each resolved from its own DI scope. Supporting another event takes both an IHandle
 * entry in the class declaration and a matching overload.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;

namespace UiPath.TestManagementHub.WebAPI.Plugins;

public sealed class ConnectorEventDispatcher : BaseEventHandler,
    IHandle<ConnectorCreated>,
    IHandle<ConnectorDeleted>,
    IHandle<RequirementCreated>,
    IHandle<RequirementDeleted>,
    IHandle<RequirementUnlinked>,
    IHandle<TestCaseCreated>,
    IHandle<TestCaseDeleted>,
    IHandle<TestCaseUpdated>,
    IHandle<TestCaseLogCreated>,
    IHandle<TestCaseLogUpdated>,
    IHandle<TestExecutionCreated>,
    IHandle<TestExecutionUpdated>,
    IHandle<OrchestratorTestExecutionSynchronized>
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IPluginManager _pluginManager;

    public ConnectorEventDispatcher(ISimpleServiceBus simpleServiceBus,
        IServiceScopeFactory serviceScopeFactory,
        IPluginManager pluginManager) : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory;
        _pluginManager = pluginManager;
    }

    public async Task Handle(ConnectorCreated message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(ConnectorDeleted message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(RequirementCreated message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(RequirementDeleted message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(RequirementUnlinked message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(TestCaseCreated message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(TestCaseDeleted message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(TestCaseUpdated message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(OrchestratorTestExecutionSynchronized message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(TestCaseLogUpdated message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(TestCaseLogCreated message)
    {
        await HandleInternal(message);
    }

    public async Task Handle(TestExecutionCreated message)
    {
        await HandleInternal(message);            
    }

    public async Task Handle(TestExecutionUpdated message)
    {
        await HandleInternal(message);
    }

    private async Task HandleInternal<T>(T message) where T : EventBase
    {
        // Unlike commands, events are looked up by type alone, without a domain, so every plugin
        // that registered a handler receives them. An empty result means nothing runs.
        var handlerTypes = _pluginManager.GetHandlerTypes(typeof(T));

        foreach (var handlerType in handlerTypes)
        {
            // A separate scope per handler keeps scoped services from being shared between
            // plugins, and each scope is disposed at the end of its iteration.
            using var scope = _serviceScopeFactory.CreateScope();

            var handler = (IConnectorEventHandler<T>)scope.ServiceProvider.GetService(handlerType);
            // Handlers are awaited one at a time in the order returned. If one throws, the
            // exception leaves the loop and later handlers don't receive this event.
            await handler.Handle(message);
        }
    }
}
