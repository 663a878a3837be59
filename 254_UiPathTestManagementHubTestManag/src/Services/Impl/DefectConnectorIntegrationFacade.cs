/*
 * Creates a defect through the defect facade while a scoped bus handler collects the connector
 * sync events that carry the same correlation id as the request. After creation, the collected
 * events and the status of the first one are copied onto the returned defect DTO. The handler
 * lives only for the duration of CreateAsync and is disposed when it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class DefectConnectorIntegrationFacade : IDefectConnectorIntegrationFacade
{
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IDefectFacade _defectFacade;

    public DefectConnectorIntegrationFacade(ISimpleServiceBus simpleServiceBus, IDefectFacade defectFacade)
    {
        _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
        _defectFacade = defectFacade ?? throw new ArgumentNullException(nameof(defectFacade));
    }

    protected ISimpleServiceBus SimpleServiceBus => _simpleServiceBus;

    protected IDefectFacade DefectFacade => _defectFacade;

    public async Task<DefectDto> CreateAsync(CreateDefectFromTestCaseLog createDefect)
    {
        // The handler is built before the create call, so sync events published during creation
        // can be caught; `using` disposes it when the method returns.
        using var messageHandler = new DefectCreationScopedMessageHandler(SimpleServiceBus, createDefect.CorrelationId);
        var defectDto = await DefectFacade.CreateAsync(createDefect);

        defectDto.SyncedDefects = messageHandler.DefectsList;
        // The status comes only from the first collected event, and falls back to the type's
        // default value when no event arrived.
        defectDto.SyncStatus = messageHandler.DefectsList?.Any() == true
            ? messageHandler.DefectsList[0].SyncStatus
            : default;

        return defectDto;
    }

    private class DefectCreationScopedMessageHandler : BaseScopedMessageHandler, IHandle<ConnectorDefectSynced>
    {
        public List<ConnectorDefectSynced> DefectsList { get; } = new List<ConnectorDefectSynced>();

        public DefectCreationScopedMessageHandler(ISimpleServiceBus simpleServiceBus, Guid correlationId)
            : base(simpleServiceBus, correlationId)
        {
        }

        public override void StartSubscribing() => SimpleServiceBus.Subscribe<ConnectorDefectSynced>(this);

        public override void StopSubscribing() => SimpleServiceBus.Unsubscribe<ConnectorDefectSynced>(this);

        public Task Handle(ConnectorDefectSynced message)
        {
            // An empty request correlation id matches nothing, so no events are kept. Events from
            // other requests, such as concurrent creations with different ids, are ignored.
            if (CorrelationId != Guid.Empty && message.CorrelationId == CorrelationId)
            {
                DefectsList.Add(message);
            }

            return Task.CompletedTask;
        }
    }
}
