using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// Links the local copy (Id) to the hub entity created from it (TmEntityId).
/// </summary>
public class UpdateTmEntityId : CommandBase
{
    public Guid Id { get; set; }

    public Guid TmEntityId { get; set; }
}
