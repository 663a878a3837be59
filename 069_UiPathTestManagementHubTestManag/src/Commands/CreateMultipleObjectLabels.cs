/*
 * Command attaching several labels to a single object of one type in a project, with one
 * SystemLabel flag applying to all of them.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateMultipleObjectLabels : CommandBase
{
    public IEnumerable<string> Labels { get; set; }
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
    public Guid ProjectId { get; set; }
    public bool SystemLabel { get; set; }
}
