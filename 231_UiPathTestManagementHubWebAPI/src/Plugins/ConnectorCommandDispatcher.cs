/*
 * Routes CreateConnectorDefect commands from the service bus to a connector plugin's handler. The
 * plugin manager picks at most one handler type for each command. That handler is resolved from a
 * fresh DI scope and awaited, and the scope is disposed once the handler finishes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.SimpleServiceBus;

namespace UiPath.TestManagementHub.WebAPI.Plugins;

public sealed class ConnectorCommandDispatcher : BaseProcessManager,
    ICommandHandler<CreateConnectorDefect>
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IPluginManager _pluginManager;

    public ConnectorCommandDispatcher(ISimpleServiceBus simpleServiceBus,
        IServiceScopeFactory serviceScopeFactory,
        IPluginManager pluginManager) : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory;
        _pluginManager = pluginManager;
    }

    public async Task Handle(CreateConnectorDefect message)
    {
        await HandleInternal(message);
    }

    private async Task HandleInternal<T>(T message) where T : DomainCommandBase
    {
        // The lookup uses both the command's CLR type and its Domain, so the same command can
        // reach a different plugin depending on its domain.
        var handlerType = _pluginManager.GetCommandHandlerType(typeof(T), message.Domain);
        if (handlerType == null)
        {
            // no plugin is configured to support commands
            return;
        }

        // A new scope per command gives the handler its own scoped services, which are disposed
        // when this method returns.
        using var scope = _serviceScopeFactory.CreateScope();

        var handler = (IConnectorCommandHandler<T>)scope.ServiceProvider.GetService(handlerType);
        await handler.Handle(message);
    }
}
