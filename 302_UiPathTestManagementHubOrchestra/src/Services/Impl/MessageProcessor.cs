using System;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Messaging.Abstractions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

/// <summary>
/// Turns one streamed automation server event into the bus event that this module's handlers take:
/// the event name picks the message its content is read as, and the mapping profiles make the bus
/// event, which carries the current operation's correlation id. Names it does not know are logged
/// and skipped.
/// </summary>
public class MessageProcessor : IMessageProcessor
{
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IMapper _mapper;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ILogger<MessageProcessor> _logger;

    public MessageProcessor(ISimpleServiceBus simpleServiceBus, IMapper mapper, IOperationContextAccessor operationContextAccessor, ILogger<MessageProcessor> logger)
    {
        _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public Task ProcessMessage(EventWrapper eventWrapper, CancellationToken cancellationToken)
    {
        switch (eventWrapper.EventName)
        {
            case EventTypes.TestSetExecutionCreated:
                return PublishAsync<LedgerTestSetExecution, TestSetExecutionCreated>(eventWrapper);
            case EventTypes.TestSetExecutionStarted:
                return PublishAsync<TestSetExecutionEvent, TestSetExecutionStarted>(eventWrapper);
            case EventTypes.TestSetExecutionPassed:
            case EventTypes.TestSetExecutionFailed:
            case EventTypes.TestSetExecutionCancelled:
                return PublishAsync<TestSetExecutionEvent, TestSetExecutionFinished>(eventWrapper);
            case EventTypes.TestCaseExecutionCreated:
                return PublishAsync<LedgerTestCaseExecution, TestCaseExecutionCreated>(eventWrapper);
            case EventTypes.TestCaseExecutionStarted:
                return PublishAsync<TestCaseExecutionEvent, TestCaseExecutionStarted>(eventWrapper);
            case EventTypes.TestCaseExecutionPassed:
            case EventTypes.TestCaseExecutionFailed:
            case EventTypes.TestCaseExecutionCancelled:
                return PublishAsync<TestCaseExecutionEvent, TestCaseExecutionFinished>(eventWrapper);
            case EventTypes.TestSetUpdated:
                return PublishAsync<LedgerTestSet, TestSetUpdated>(eventWrapper);
            case EventTypes.TestSetDeleted:
                return PublishAsync<LedgerTestSet, TestSetDeleted>(eventWrapper);
            default:
                _logger.LogInformation("Skipping automation server event {EventWrapper}", eventWrapper);
                return Task.CompletedTask;
        }
    }

    private Task PublishAsync<TMessage, TEvent>(EventWrapper eventWrapper) where TEvent : EventBase
    {
        var message = JsonConvert.DeserializeObject<TMessage>(eventWrapper.EventContent);
        var busEvent = _mapper.Map<TEvent>(message).UseEventContext(_operationContextAccessor);
        return _simpleServiceBus.Publish(busEvent);
    }
}
