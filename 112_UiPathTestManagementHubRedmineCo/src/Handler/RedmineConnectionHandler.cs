/*
 * Handles connector lifecycle events for the Redmine connector and ignores any event whose Type
 * differs from the factory connector's Name. On creation it builds a connection command from the
 * connector's default configuration fields, overlays the event data with AutoMapper and stores the
 * result. On deletion it removes the connection's requirement links first and then the connection
 * itself.
 */
using System.Threading.Tasks;
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Extensions;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.Redmine.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Redmine.Connector.Handler;

public class RedmineConnectionHandler : IConnectorEventHandler<ConnectorCreated>, IConnectorEventHandler<ConnectorDeleted>
{
    private readonly IMapper _mapper;

    private readonly IRedmineConnectionService _redmineConnectionService;
    private readonly IRedmineRequirementService _redmineRequirementService;
    /// <summary>
    /// The field has the interface type, but the constructor takes the concrete
    /// RedmineConnectorFactory, so that class must itself be registered for injection.
    /// </summary>
    private readonly IRedmineConnectorFactory _redmineConnectorFactory;

    public RedmineConnectionHandler(
        IMapper mapper,
        IRedmineConnectionService redmineConnectionService,
        IRedmineRequirementService redmineRequirementService,
        RedmineConnectorFactory redmineConnectorFactory)
    {
        _redmineConnectionService = redmineConnectionService ?? throw new ArgumentNullException(nameof(redmineConnectionService));
        _redmineRequirementService = redmineRequirementService ?? throw new ArgumentNullException(nameof(redmineRequirementService));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _redmineConnectorFactory = redmineConnectorFactory ?? throw new ArgumentNullException(nameof(redmineConnectorFactory));
    }

    public async Task Handle(ConnectorDeleted message)
    {
        // Events for other connector types return here without side effects.
        if (message.Type != _redmineConnectorFactory.Get().Name)
        {
            return;
        }
        // Requirement links are removed before the connection they reference through ConnectionId.
        await _redmineRequirementService.DeleteRedmineRequirementsByConnectionIdAsync(message.Id);
        await _redmineConnectionService.DeleteAsync(message.Id);
    }

    public async Task Handle(ConnectorCreated message)
    {
        if (message.Type != _redmineConnectorFactory.Get().Name)
        {
            return;
        }
        // Defaults are filled in first and the mapper then writes the event's mapped members over
        // them, so event values win wherever both exist.
        var createConnection = MapDefaultConfiguration();
        _mapper.Map(message, createConnection);
        await _redmineConnectionService.CreateAsync(createConnection);
    }

    /// <summary>
    /// Walks the default form fields and copies each recognised key into the command. Unknown keys
    /// are skipped, and when a key appears twice the last value is kept.
    /// </summary>
    protected CreateRedmineConnection MapDefaultConfiguration()
    {
        var createConnection = new CreateRedmineConnection();
        var config = _redmineConnectorFactory.Get().GetDefaultConfiguration();
        foreach (var field in config)
        {
            switch (field.Key)
            {
                case "serverUrl":
                    createConnection.ServerUrl = field.DefaultValueAsString;
                    break;
                case "username":
                    createConnection.Username = field.DefaultValueAsString;
                    break;
                case "password":
                    createConnection.Password = field.DefaultValueAsString;
                    break;
                case "projectIdentifier":
                    createConnection.ProjectIdentifier = field.DefaultValueAsString;
                    break;
                case "apiKey":
                    createConnection.Token = field.DefaultValueAsString;
                    break;
                case "defectType":
                    // The as-cast yields null for a default that is not a tracker, and the
                    // extension turns null into the none defect-type JSON.
                    createConnection.DefectType = (field.DefaultValue as RedmineTrackerDto).ToDefectTypeString();
                    break;
                case "requirementType":
                    // A null or mismatched default becomes the serialized none list of requirement
                    // types.
                    createConnection.RequirementType = (field.DefaultValue as IEnumerable<RedmineTrackerDto>).ToRequirementTypesString();
                    break;
                case "pollingInterval":
                    // This direct cast throws if the default is null or is not a boxed int.
                    createConnection.PollingInterval = (int)field.DefaultValue;
                    break;
            }
        }
        return createConnection;
    }
}
