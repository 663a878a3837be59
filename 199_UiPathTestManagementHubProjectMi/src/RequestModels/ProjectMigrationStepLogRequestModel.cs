/*
 * Adds step log query fields on top of paging and sorting: entity type, step, job, project, folder
 * and file name. The strings default to empty and the ids stay null.
 */
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class ProjectMigrationStepLogRequestModel : PagingSortingRequestModel
{
    public MigrationEntityType? EntityType { get; set; }
    public string MigrationStep { get; set; } = string.Empty;
    public Guid? ProjectMigrationJobId { get; set; }
    public Guid? ProjectId { get; set; }
    public string Folder { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
}
