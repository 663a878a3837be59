/*
 * Holds the skipped and imported counts for one entity type within one migration job, and both
 * counts start at zero.
 */
using System;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

public class ObjectMigrationLogCountDto : BaseDto
{
    public MigrationEntityType EntityType { get; set; }
    
    public int Skipped { get; set; } = 0;
    
    public int Imported { get; set; } = 0;
    
    public Guid ProjectMigrationJobId { get; set; }
}
