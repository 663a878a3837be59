/*
 * Command naming a modified object by type and id; ToString renders every public property,
 * inherited ones included, as JSON.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class TrackModification : CommandBase
{
    public ObjectType ObjectType { get; set; }

    public Guid ObjectId { get; set; }

    public override string ToString() => JsonConvert.SerializeObject(this);
}
