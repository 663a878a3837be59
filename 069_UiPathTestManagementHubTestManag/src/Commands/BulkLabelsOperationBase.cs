/*
 * Shared shape for bulk label commands: one list of labels applies across many objects of one type
 * in one project.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public abstract class BulkLabelsOperationBase : CommandBase
{
    public IEnumerable<Guid> ObjectIds { get; set; }
    public IEnumerable<string> Labels { get; set; }
    public Guid ProjectId { get; set; }
    public ObjectType ObjectType { get; set; }
    /// <summary>
    /// Defaults to false, so the labels are not marked as system labels unless a sender opts in.
    /// </summary>
    public bool SystemLabel { get; set; } = false;
}
