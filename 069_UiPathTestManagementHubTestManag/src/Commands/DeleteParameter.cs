/*
 * Command naming a parameter by Id together with the ObjectId and ObjectType of its object.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class DeleteParameter : CommandBase
{
    public Guid Id { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
}
