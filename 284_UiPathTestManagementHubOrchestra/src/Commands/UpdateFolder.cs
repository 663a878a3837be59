/*
 * Updates the folder of the entity with the given Guid, using a numeric folder id and an optional
 * folder key.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateFolder: CommandBase
{
    public Guid Id { get; set; }
    public long FolderId { get; set; }
    public Guid? FolderKey { get; set; }
}
