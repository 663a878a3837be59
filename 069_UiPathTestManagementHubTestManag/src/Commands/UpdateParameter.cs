/*
 * Command updating a parameter by id, setting its name, default value and hint, and naming the
 * object, by id and type, that owns it.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateParameter : CommandBase
{
    public Guid Id { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
    public string Name { get; set; }
    public string DefaultValue { get; set; }
    public string Hint { get; set; }
}
