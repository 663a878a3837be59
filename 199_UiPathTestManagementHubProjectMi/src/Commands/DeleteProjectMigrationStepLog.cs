/*
 * Command naming by Id the migration step log to delete.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class DeleteProjectMigrationStepLog : CommandBase
{
    public Guid Id { get; set; }
}
