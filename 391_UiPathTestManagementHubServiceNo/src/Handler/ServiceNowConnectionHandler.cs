/*
 * Reacts to connector lifecycle events for ServiceNow connectors. On creation it builds a
 * connection command from the connector's default settings, lays the event's values over it with
 * AutoMapper and stores it. On deletion it removes the connection's requirements, test cases, test
 * case logs and test executions, then the connection itself. Both handlers ignore events for any
 * other connector type, and the constructor rejects null for each of its six dependencies.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Handler;

using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ServiceNowConnectionHandler : IConnectorEventHandler<ConnectorCreated>, IConnectorEventHandler<ConnectorDeleted>
{
    private readonly IMapper _mapper;
    private readonly IServiceNowConnectionService _connectionService;

    private readonly IServiceNowRequirementService _requirementService;
    private readonly IServiceNowTestCaseService _testCaseService;
    private readonly IServiceNowTestExecutionService _testExecutionService;
    private readonly IServiceNowTestCaseLogService _testCaseLogService;

    public ServiceNowConnectionHandler(
        IMapper mapper,
        IServiceNowConnectionService connectionService,
        IServiceNowRequirementService requirementService,
        IServiceNowTestCaseService testCaseService,
        IServiceNowTestExecutionService testExecutionService,
        IServiceNowTestCaseLogService testCaseLogService
        )
    {
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
        _requirementService = requirementService ?? throw new ArgumentNullException(nameof(requirementService));
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
        _testExecutionService = testExecutionService ?? throw new ArgumentNullException(nameof(testExecutionService));
        _testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
    }

    public async Task Handle(ConnectorCreated message)
    {
        // The type check is an ordinal, case-sensitive string comparison, so a type such as
        // "servicenow" is skipped like any other connector.
        if (message.Type != "ServiceNow")
        {
            return;
        }

        var createConnection = MapDefaultConfiguration();
        // Mapping into the existing command, rather than creating a new one, keeps the defaults
        // for every member this mapping leaves untouched.
        _mapper.Map(message, createConnection);
        await _connectionService.CreateAsync(createConnection);
    }

    public async Task Handle(ConnectorDeleted message)
    {
        if (message.Type != "ServiceNow")
        {
            return;
        }

        // The deletions run one after another in this order, and the connection is removed last;
        // if any call throws, the later deletions do not run and the connection record stays.
        await _requirementService.DeleteEntitiesByConnectionAsync(message.Id);
        await _testCaseService.DeleteEntitiesByConnectionAsync(message.Id);
        await _testCaseLogService.DeleteByConnectionIdAsync(message.Id);
        await _testExecutionService.DeleteByConnectionIdAsync(message.Id);
        await _connectionService.DeleteAsync(message.Id);
    }

    private CreateServiceNowConnection MapDefaultConfiguration()
    {
        var createConnection = new CreateServiceNowConnection();

        var connector = new ServiceNowConnector();
        // Each default setting is matched to a command property by its key, and keys not listed
        // below are ignored. A property whose key is missing from the defaults keeps its initial
        // value.
        foreach (var item in connector.GetDefaultConfiguration())
        {
            switch (item.Key)
            {
                case "serverUrl":
                    createConnection.ServerUrl = item.DefaultValueAsString;
                    break;
                case "userName":
                    createConnection.UserName = item.DefaultValueAsString;
                    break;
                case "password":
                    createConnection.Password = item.DefaultValueAsString;
                    break;
                case "defectType":
                    createConnection.DefectType = item.DefaultValueAsString;
                    break;
                case "apiKey":
                    createConnection.Token = item.DefaultValueAsString;
                    break;
            }
        }
        return createConnection;
    }
}
