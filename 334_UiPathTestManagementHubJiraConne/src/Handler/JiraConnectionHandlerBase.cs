/*
 * Reacts to connector lifecycle events, acting only when the event's type matches the name of the
 * connector from the factory. On creation it builds a connection from the connector's default
 * settings, overlays the event's fields with AutoMapper, and stores the result. On deletion it
 * removes the connection's requirements, then its defects, then the connection itself.
 */
using System.Threading.Tasks;
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Jira.Connector.Handler;

public abstract class JiraConnectionHandlerBase : IConnectorEventHandler<ConnectorCreated>, IConnectorEventHandler<ConnectorDeleted>
{
    private readonly IMapper _mapper;
    private readonly IJiraConnectionService _jiraConnectionService;
    private readonly IJiraRequirementService _jiraRequirementService;
    private readonly IJiraDefectService _jiraDefectService;
    private readonly IJiraConnectorFactory _jiraConnectorFactory;

    protected JiraConnectionHandlerBase(IMapper mapper, IJiraConnectionService jiraConnectionService, IJiraRequirementService jiraRequirementService,
        IJiraDefectService jiraDefectService, IJiraConnectorFactory jiraConnectorFactory)
    {
        _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
        _jiraConnectionService = jiraConnectionService;
        _jiraRequirementService = jiraRequirementService;
        _jiraDefectService = jiraDefectService;
        _jiraConnectorFactory = jiraConnectorFactory ?? throw new System.ArgumentNullException(nameof(jiraConnectorFactory));
    }

    public async Task Handle(ConnectorCreated message)
    {
        // Events for other connector types are ignored, so several connectors can subscribe to the
        // same events without acting on each other's messages.
        if (message.Type != _jiraConnectorFactory.Get().Name)
        {
            return;
        }

        // Defaults are filled in first and the mapper then writes onto the same object, so any
        // value the mapping copies from the message replaces the default for that field.
        var createConnection = MapDefaultConfiguration(message.Type);
        _mapper.Map(message, createConnection);

        await _jiraConnectionService.CreateAsync(createConnection);
    }

    public async Task Handle(ConnectorDeleted message)
    {
        if (message.Type != _jiraConnectorFactory.Get().Name)
        {
            return;
        }

        // The requirements and defects keyed to this connection are deleted before the connection,
        // in that order, and each call is awaited before the next begins.
        await _jiraRequirementService.DeleteJiraRequirementsByConnectionIdAsync(message.Id);
        await _jiraDefectService.DeleteJiraDefectsByConnectionIdAsync(message.Id);
        await _jiraConnectionService.DeleteAsync(message.Id);
    }
    protected CreateJiraConnection MapDefaultConfiguration(string type)
    {
        var connection = new CreateJiraConnection();
        // Each setting is matched by key. Keys not listed are skipped, and if a key appears twice,
        // the later value wins. For example, "apiKey" fills Token.
        var connectionSettings = _jiraConnectorFactory.Get().GetDefaultConfiguration();
        foreach (var setting in connectionSettings)
        {
            switch (setting.Key)
            {
                case "serverUrl":
                    connection.ServerUrl = setting.DefaultValueAsString;
                    break;
                case "webUrl":
                    connection.WebUrl = setting.DefaultValueAsString;
                    break;
                case "username":
                    connection.Username = setting.DefaultValueAsString;
                    break;
                case "password":
                    connection.Password = setting.DefaultValueAsString;
                    break;
                case "projectKey":
                    connection.ProjectKey = setting.DefaultValueAsString;
                    break;
                case "apiKey":
                    connection.Token = setting.DefaultValueAsString;
                    break;
                case "defectType":
                    connection.DefectType = setting.DefaultValueAsString;
                    break;
                case "cloudApiToken":
                    connection.CloudApiToken = setting.DefaultValueAsString;
                    break;
            }
        }
        
        return connection;
    }
}
