/*
 * Keeps qTest connection records in step with connector lifecycle events, acting only when the
 * event's Type is exactly "qTest". On creation it starts from the connector's default
 * configuration values, lays the event's fields over them with AutoMapper, and stores the result
 * through the connection service. On deletion it removes the requirements, test executions and
 * test case logs tied to the connection id, one after another, and then deletes the connection
 * itself. Events of any other type return without side effects.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Qtest.Connector.Extensions;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Qtest.Connector.Handlers;

public class QtestConnectionHandler :
    IConnectorEventHandler<ConnectorCreated>,
    IConnectorEventHandler<ConnectorDeleted>
{
    private readonly IMapper _mapper;
    private readonly IQtestConnectionService _connectionService;
    private readonly IQtestRequirementService _qtestRequirementService;
    private readonly IQtestTestExecutionService _qtestTestExecutionService;
    private readonly IQtestTestCaseLogService _qtestTestCaseLogService;

    public QtestConnectionHandler(
        IMapper mapper,
        IQtestConnectionService connectionService,
        IQtestRequirementService qtestRequirementService,
        IQtestTestExecutionService qtestTestExecutionService,
        IQtestTestCaseLogService qtestTestCaseLogService)
    {
        _mapper = mapper;
        _connectionService = connectionService;
        _qtestRequirementService = qtestRequirementService;
        _qtestTestExecutionService = qtestTestExecutionService;
        _qtestTestCaseLogService = qtestTestCaseLogService;
    }

    public async Task Handle(ConnectorCreated message)
    {
        // The string != comparison is ordinal and case-sensitive, so a type of "qtest" or "QTest"
        // is ignored just like any other connector type.
        if (message.Type != "qTest")
        {
            return;
        }

        // Defaults are filled in first because Map(source, destination) writes into the existing
        // object: members the mapping sets from the message replace the defaults, and the rest
        // keep them.
        CreateQtestConnection createConnection = MapDefaultConfiguration();
        _mapper.Map(message, createConnection);

        await _connectionService.CreateAsync(createConnection);
    }

    public async Task Handle(ConnectorDeleted message)
    {
        if (message.Type != "qTest")
        {
            return;
        }

        // The deletes run in sequence and the connection goes last; if any call throws, the later
        // awaits never run, so the connection record remains under the same id.
        await _qtestRequirementService.DeleteByConnectionIdAsync(message.Id);
        await _qtestTestExecutionService.DeleteByConnectionIdAsync(message.Id);
        await _qtestTestCaseLogService.DeleteByConnectionIdAsync(message.Id);

        await _connectionService.DeleteAsync(message.Id);
    }

    /// <summary>
    /// Builds a fresh QtestConnector and copies each default it recognises by exact key; unknown
    /// keys are skipped, missing keys leave the property at its initial value, and a repeated key
    /// is overwritten by the last one.
    /// </summary>
    private CreateQtestConnection MapDefaultConfiguration()
    {
        var createConnection = new CreateQtestConnection();
        var connectorDefaultConfiguration = new QtestConnector().GetDefaultConfiguration();

        foreach (var configuration in connectorDefaultConfiguration)
        {
            switch (configuration.Key)
            {
                case "serverUrl":
                    createConnection.ServerUrl = configuration.DefaultValueAsString;
                    break;
                case "projectId":
                    createConnection.ProjectId = configuration.DefaultValueAsString;
                    break;
                case "username":
                    createConnection.Username = configuration.DefaultValueAsString;
                    break;
                case "password":
                    createConnection.Password = configuration.DefaultValueAsString;
                    break;
                case "defectType":
                    // The defectType default is read as a single field type DTO, and
                    // requirementType as a sequence of them, each turned into the string form the
                    // connection command stores.
                    createConnection.DefectType =
                        (configuration.DefaultValue as Payloads.DTOs.QtestFieldTypeDto)!.ToDefectTypeString();
                    break;
                case "requirementType":
                    createConnection.RequirementTypes =
                        (configuration.DefaultValue as IEnumerable<Payloads.DTOs.QtestFieldTypeDto>)!
                        .ToRequirementTypesString();
                    break;
            }
        }

        return createConnection;
    }
}
