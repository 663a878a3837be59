/*
 * Command naming by Id the migration attachment to delete.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class DeleteProjectMigrationAttachment : CommandBase
{
    public Guid Id { get; set; }
}
