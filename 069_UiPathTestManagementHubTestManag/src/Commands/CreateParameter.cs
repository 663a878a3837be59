/*
 * Command adding a named parameter with a default value and hint to one object, identified by its
 * id and object type.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateParameter : CommandBase
{
    public string Name { get; set; }
    public string DefaultValue { get; set; }
    public string Hint { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
}
