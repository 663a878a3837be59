/*
 * Command that IObjectMigrationLogService.CreateAsync takes to log one migrated object: its entity
 * type, status, owning job and project, old and new identifiers, name, details and JSON. String
 * members default to empty rather than null.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class CreateObjectMigrationLog : CommandBase
{
    public MigrationEntityType EntityType { get; set; }

    public MigrationStatus Status { get; set; }

    public Guid ProjectMigrationJobId { get; set; }

    public Guid ProjectId { get; set; }
    
    public string OldObjectIdentifier { get; set; } = string.Empty;

    public string NewObjectIdentifier { get; set; } = string.Empty;

    public string EntityName { get; set; } = string.Empty;

    public string Details { get; set; } = string.Empty;

    public string ObjectJson { get; set; } = string.Empty;
}
