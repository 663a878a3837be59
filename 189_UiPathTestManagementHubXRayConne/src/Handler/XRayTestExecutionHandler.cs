/*
 * Forwards test execution created and updated events to the test execution facade as
 * CreateXRayTestExecution and UpdateXRayTestExecution commands, only for manual executions. Any
 * other execution type is ignored without a log beyond the debug line. Any exception from mapping
 * or the facade is caught and logged as a warning, so Handle completes normally even when the work
 * failed.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XRay.Connector.Handler;

public class XRayTestExecutionHandler :
    IConnectorEventHandler<TestExecutionCreated>,
    IConnectorEventHandler<TestExecutionUpdated>
{
    private readonly ILogger<XRayTestExecutionHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IXRayTestExecutionFacade _testExecutionFacade;

    public XRayTestExecutionHandler(ILogger<XRayTestExecutionHandler> logger, IMapper mapper, IXRayTestExecutionFacade testExecutionFacade)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _testExecutionFacade = testExecutionFacade;
    }

    public async Task Handle(TestExecutionCreated message)
    {
        _logger.LogDebug($"Handling event {nameof(TestExecutionCreated)}: {message}");

        // Only ExecutionType.Manual continues. Any other value returns at once.
        if (message.ExecutionType == ExecutionType.Manual)
        {
            try
            {
                var createTestExecution = _mapper.Map<CreateXRayTestExecution>(message);

                await _testExecutionFacade.CreateTestExecutionAsync(createTestExecution);
            }
            catch (Exception e)
            {
                // The warning holds the whole message and the exception text, and the method then
                // returns, so the caller never sees that creation failed.
                _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
            }
        }
    }

    public async Task Handle(TestExecutionUpdated message)
    {
        _logger.LogDebug($"Handling event {nameof(TestExecutionUpdated)}: {message}");

        // This is the same manual-only rule as creation, so an update for any other execution type
        // is dropped here.
        if (message.ExecutionType == ExecutionType.Manual)
        {
            try
            {
                var updateTestExecution = _mapper.Map<UpdateXRayTestExecution>(message);

                await _testExecutionFacade.UpdateTestExecutionAsync(updateTestExecution);
            }
            catch (Exception e)
            {
                // As with creation, a failed update is logged and swallowed rather than rethrown.
                _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
            }
        }
    }
}
