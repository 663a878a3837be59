/*
 * Command naming by Id the object migration log entry to delete.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class DeleteObjectMigrationLog : CommandBase
{
    public Guid Id { get; set; }
}
