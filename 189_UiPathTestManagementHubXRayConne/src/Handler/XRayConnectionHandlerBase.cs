/*
 * Handles connector created and deleted events for the single connector type a subclass names,
 * ignoring any event whose Type string differs from that enum's name. On creation it fills a
 * CreateXRayConnection from the connector's default configuration, lays the event's mapped members
 * over it, and saves it through the connection service. On deletion it removes the XRay test
 * cases, then the test executions, then the connection for the event's Id, one awaited call after
 * another.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XRay.Connector.Handler;

public abstract class XRayConnectionHandlerBase : IConnectorEventHandler<ConnectorCreated>, IConnectorEventHandler<ConnectorDeleted>
{
    private readonly IMapper _mapper;
    private readonly IXRayConnectionService _connectionService;
    private readonly IXRayTestCaseService _testCaseService;
    private readonly IXRayTestExecutionFacade _testExecutionFacade;
    private readonly IXRayConnectorFactory _xRayConnectorFactory;

    protected XRayConnectionHandlerBase(
        IMapper mapper,
        IXRayConnectionService connectionService,
        IXRayTestCaseService testCaseService,
        IXRayTestExecutionFacade testExecutionFacade,
        IXRayConnectorFactory xRayConnectorFactory)
    {
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _connectionService = connectionService;
        _testCaseService = testCaseService;
        _testExecutionFacade = testExecutionFacade;
        _xRayConnectorFactory = xRayConnectorFactory;
    }

    /// <summary>
    /// Compared by its ToString() name with the event's Type using ordinal, case-sensitive string
    /// equality, so an enum member Cloud matches only the exact text "Cloud".
    /// </summary>
    protected abstract ConnectorType ConnectorType { get; }

    public async Task Handle(ConnectorCreated message)
    {
        if (message.Type != ConnectorType.ToString())
            return;

        // Defaults go in first and the event is mapped onto that same instance, so any member the
        // ConnectorCreated map fills replaces the default value.
        var createConnection = MapDefaultConfiguration();
        _mapper.Map(message, createConnection);

        await _connectionService.CreateAsync(createConnection);
    }

    public async Task Handle(ConnectorDeleted message)
    {
        if (message.Type != ConnectorType.ToString())
            return;

        // Records tied to the connection are removed before the connection record itself; if a
        // call throws, the later deletions are not run.
        await _testCaseService.DeleteXRayTestCasesByConnectionIdAsync(message.Id);
        await _testExecutionFacade.DeleteTestExecutionsByConnectionIdAsync(message.Id);
        await _connectionService.DeleteAsync(message.Id);
    }
    
    /// <summary>
    /// Builds the command only from defaults: keys that match none of the cases are skipped, and a
    /// key that appears twice leaves its last value.
    /// </summary>
    private CreateXRayConnection MapDefaultConfiguration()
    {
        var connectionDto = new CreateXRayConnection();
        var xrayConnector = _xRayConnectorFactory.Get();
        var defaultConfiguration = xrayConnector.GetDefaultConfiguration();
        
        foreach (var fieldDto in defaultConfiguration)
            switch (fieldDto.Key)
            {
                case "serverUrl":
                    connectionDto.ServerUrl = fieldDto.DefaultValueAsString;
                    break;
                case "webUrl":
                    connectionDto.WebUrl = fieldDto.DefaultValueAsString;
                    break;
                case "username":
                    connectionDto.Username = fieldDto.DefaultValueAsString;
                    break;
                case "password":
                    connectionDto.Password = fieldDto.DefaultValueAsString;
                    break;
                case "cloudApiToken":
                    connectionDto.CloudApiToken = fieldDto.DefaultValueAsString;
                    break;
                case "projectKey":
                    connectionDto.ProjectKey = fieldDto.DefaultValueAsString;
                    break;
                // The apiKey setting is stored in Token, not in a member of the same name.
                case "apiKey":
                    connectionDto.Token = fieldDto.DefaultValueAsString;
                    break;
            }

        return connectionDto;
    }
}
