/*
 * Turns test case log created and updated events into CreateXRayTestCaseLog and
 * UpdateXRayTestCaseLog commands with AutoMapper and passes each one straight to the test
 * execution facade. No filtering or error handling happens here, so an exception from mapping or
 * from the facade propagates to whoever dispatched the event.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XRay.Connector.Handler;

public class XRayTestCaseLogHandler :
    IConnectorEventHandler<TestCaseLogCreated>,
    IConnectorEventHandler<TestCaseLogUpdated>
{
    private readonly ILogger<XRayTestCaseLogHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IXRayTestExecutionFacade _testExecutionFacade;

    public XRayTestCaseLogHandler(ILogger<XRayTestCaseLogHandler> logger, IMapper mapper, IXRayTestExecutionFacade testExecutionFacade)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _testExecutionFacade = testExecutionFacade;
    }
    
    public async Task Handle(TestCaseLogCreated message)
    {
        _logger.LogDebug($"Handling event {nameof(TestCaseLogCreated)}: {message}");

        // The AutoMapper configuration decides which event fields reach the command, and Map
        // throws if no map is configured for this pair of types.
        var createTestCaseLog = _mapper.Map<CreateXRayTestCaseLog>(message);

        await _testExecutionFacade.CreateTestCaseLogAsync(createTestCaseLog);
    }

    public async Task Handle(TestCaseLogUpdated message)
    {
        _logger.LogDebug($"Handling event {nameof(TestCaseLogUpdated)}: {message}");
        
        var updateTestCaseLog = _mapper.Map<UpdateXRayTestCaseLog>(message);

        // Updates are not checked for an existing log here; whatever the facade does with an
        // unknown key decides the outcome.
        await _testExecutionFacade.UpdateTestCaseLogAsync(updateTestCaseLog);
    }
}
