/*
 * Single-label counterpart: one label on one object of a given type, scoped to a project through
 * IProjectAware, with a SystemLabel flag.
 */
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public sealed class CreateObjectLabel : CommandBase, IProjectAware
{
    public string Label { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
    public Guid ProjectId { get; set; }
    public bool SystemLabel { get; set; }
}
