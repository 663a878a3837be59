/*
 * Names the entity type and job for a log count query. Both are non-nullable, so unset values read
 * as the enum default and Guid.Empty.
 */
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class ObjectMigrationLogCountRequestModel
{
    public MigrationEntityType EntityType { get; set; }
    public Guid ProjectMigrationJobId { get; set; }
}
