/*
 * Adds log query fields on top of paging and sorting. The nullable filters stay null when unset,
 * and the identifier and name strings default to empty.
 */
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class ObjectMigrationLogRequestModel : PagingSortingRequestModel
{
    public MigrationEntityType? EntityType { get; set; }
    public MigrationStatus? Status { get; set; }
    public Guid? ProjectMigrationJobId { get; set; }
    public Guid? ProjectId { get; set; }
    public string OldObjectIdentifier { get; set; } = string.Empty;
    public string NewObjectIdentifier { get; set; } = string.Empty;
    public string EntityName { get; set; } = string.Empty;
    /// <summary>
    /// A nullable bool that starts as false, so it is null only when a caller sets null explicitly.
    /// </summary>
    public bool? AddNewObjectIdentifierNotEmptyFilter { get; set; } = false;
}
