/*
 * Creates and removes the stored Azure DevOps connection when Test Management reports that a
 * connector was created or deleted. Messages for any other connector type return without work.
 * Creation starts from the connector's default configuration values and then maps the event onto
 * them. Deletion removes the requirement and test case links for the connection before the
 * connection itself.
 */
using AutoMapper;
using System.Threading.Tasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Handler;

public class AzureDevOpsConnectionHandler : IConnectorEventHandler<ConnectorCreated>,
    IConnectorEventHandler<ConnectorDeleted>
{
    private readonly IMapper _mapper;
    private readonly IAzureDevOpsConnectionService _connectionService;
    private readonly IAzureDevOpsRequirementService _requirementService;
    private readonly IAzureDevOpsTestCaseService _testCaseService;

    public AzureDevOpsConnectionHandler(IMapper mapper,
        IAzureDevOpsConnectionService connectionService,
        IAzureDevOpsRequirementService requirementService,
        IAzureDevOpsTestCaseService testCaseService)
    {
        _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
        _connectionService = connectionService;
        _requirementService = requirementService;
        _testCaseService = testCaseService;
    }

    public async Task Handle(ConnectorCreated message)
    {
        if (message.Type != "AzureDevOps")
            return;

        var createConnection = MapDefaultConfiguration();
        // Maps into the existing object, so values from the message overwrite the defaults and
        // members the mapping does not set keep them.
        _mapper.Map(message, createConnection);

        await _connectionService.CreateAsync(createConnection);
    }

    public async Task Handle(ConnectorDeleted message)
    {
        if (message.Type != "AzureDevOps")
            return;

        // The link records point at the connection through ConnectionId, so they are removed first
        // and the connection last.
        await _requirementService.DeleteAzureDevOpsEntitiesByConnectionAsync(message.Id);
        await _testCaseService.DeleteAzureDevOpsEntitiesByConnectionAsync(message.Id);

        await _connectionService.DeleteAsync(message.Id);
    }

    /// <summary>
    /// Builds the create command from the connector's default configuration fields, matched by key.
    /// </summary>
    private static CreateAzureDevOpsConnection MapDefaultConfiguration()
    {
        var createConnection = new CreateAzureDevOpsConnection();
        var connector = new AzureDevOpsConnector();
        var defaultConfigurationFieldsValues = connector.GetDefaultConfiguration();

        // Keys not listed in the switch are ignored, and a key that appears twice keeps its last
        // value.
        foreach (var configurationField in defaultConfigurationFieldsValues)
        {
            switch (configurationField.Key)
            {
                case "serverUrl":
                    createConnection.ServerUrl = configurationField.DefaultValueAsString;
                    break;
                case "personalAccessToken":
                    createConnection.PersonalAccessToken = configurationField.DefaultValueAsString;
                    break;
                case "projectName":
                    createConnection.ProjectName = configurationField.DefaultValueAsString;
                    break;
                case "defectType":
                    createConnection.DefectType = configurationField.DefaultValueAsString;
                    break;
                // The "apiKey" field fills Token, not a member of the same name.
                case "apiKey":
                    createConnection.Token = configurationField.DefaultValueAsString;
                    break;
            }
        }

        return createConnection;
    }
}
