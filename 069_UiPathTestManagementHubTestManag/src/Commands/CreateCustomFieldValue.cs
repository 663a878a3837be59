/*
 * Command setting a named custom field's value on one object, which is identified by its id and
 * object type.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public sealed class CreateCustomFieldValue : CommandBase
{
    public string Value { get; set; }
    public string Name { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
}
