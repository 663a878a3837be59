/*
 * Command setting a custom field's string value, found by field name together with the owning
 * object's id and type.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateCustomFieldValueByNameAndObjectId : CommandBase
{
    public string Name { get; set; }
    public string Value { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
}
