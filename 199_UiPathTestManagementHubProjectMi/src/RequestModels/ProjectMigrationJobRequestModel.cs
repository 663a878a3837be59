/*
 * Extends paging, sorting and search parameters with optional job filters that are bound from the
 * query string under camelCase keys such as jobStatus and tmPackageId. The nullable filters stay
 * null when absent.
 */
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

public class ProjectMigrationJobRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "jobStatus")]
    public MigrationJobStatus? JobStatus { get; set; }
    [FromQuery(Name = "type")]
    public MigrationJobType? Type { get; set; }
    [FromQuery(Name = "createdBy")]
    public Guid? CreatedBy { get; set; }
    [FromQuery(Name = "tmPackageId")]
    public Guid? TMPackageId { get; set; }
    [FromQuery(Name = "projectId")]
    public Guid? ProjectId { get; set; }
    /// <summary>
    /// PackageName and SchemaVersion have no default, so they stay null when missing from the
    /// query.
    /// </summary>
    [FromQuery(Name = "packageName")]
    public string PackageName { get; set; }
    [FromQuery(Name = "schemaVersion")]
    public string SchemaVersion { get; set; }
}
