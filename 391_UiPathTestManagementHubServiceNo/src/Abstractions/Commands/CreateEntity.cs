namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// A ServiceNow record created (webhook "create"); ConnectionId, TmProjectId and ForeignReference
/// are filled from the connection before the local copy is stored.
/// </summary>
public class CreateEntity : ServiceNowEntityCommand
{
    public string Name { get; set; }

    public string Description { get; set; }

    public Guid ConnectionId { get; set; }

    public Guid TmProjectId { get; set; }

    public Guid TmEntityId { get; set; }

    public string ForeignReference { get; set; }
}
