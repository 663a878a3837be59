/*
 * Receives UpdateConnectorCapabilities commands from the simple service bus and passes each one
 * unchanged to the connector service. The bus is handed to the base process manager, and the
 * explicit ISubscriberRegistrar members forward start and stop calls to the base subscription
 * methods. Every command is logged with its text form, then handled in its own
 * dependency-injection scope.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.TestManagement.ProcessManagers;

public class ConnectorProcessManager : BaseProcessManager, ISubscriberRegistrar,
                                       ICommandHandler<UpdateConnectorCapabilities>
{
    private readonly ILogger<ConnectorProcessManager> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ISimpleServiceBus _simpleServiceBus;

    public ConnectorProcessManager(
        ILogger<ConnectorProcessManager> logger,
        IServiceScopeFactory serviceScopeFactory,
        ISimpleServiceBus simpleServiceBus)
        :
        base(simpleServiceBus)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
    }

    public async Task Handle(UpdateConnectorCapabilities message)
    {
        _logger.LogInformation($"Handling command {nameof(UpdateConnectorCapabilities)}: {message}");

        // A fresh scope per message means scoped services such as the connector service last for
        // one command only. The scope is disposed after the awaited update completes.
        using var scope = _serviceScopeFactory.CreateScope();
        var connectorService = scope.ServiceProvider.GetRequiredService<IConnectorService>();
        await connectorService.UpdateConnectorCapabilitiesAsync(message);
    }
    void ISubscriberRegistrar.StartSubscribing() => base.StartSubscribing();
    void ISubscriberRegistrar.StopSubscribing() => base.StopSubscribing();
}
