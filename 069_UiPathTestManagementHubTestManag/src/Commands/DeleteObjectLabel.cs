/*
 * Sealed command naming a label to remove from one object, given by ObjectId and ObjectType.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public sealed class DeleteObjectLabel : CommandBase
{
    public string Label { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
}
