/*
 * Command defining a custom field in a project for one object type, with the default value and
 * value hints held as plain strings.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public sealed class CreateCustomFieldDefinition : BaseEntityCommand
{
    public Guid ProjectId { get; set; }
    public string DefaultValue { get; set; }
    public string ValueHints { get; set; }
    public ObjectType ObjectType { get; set; }
}
