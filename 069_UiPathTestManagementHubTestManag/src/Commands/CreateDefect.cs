/*
 * Command creating a defect by name and description in a project, with SyncStatus starting at None
 * unless the sender sets another value.
 */
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateDefect : CommandBase, IProjectAware
{
    public string Name { get; set; }
    public string Description { get; set; }

    public Guid ProjectId { get; set; }

    public SyncStatus SyncStatus { get; set; } = SyncStatus.None;
}
