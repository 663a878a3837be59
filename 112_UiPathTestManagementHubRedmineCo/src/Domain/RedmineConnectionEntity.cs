/*
 * Maps one Redmine connection to a row of the Connections table. The row holds the server
 * credentials, the Redmine project, the tracker choices and the polling state, and is scoped by
 * tenant and Tm project.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Redmine.Connector.Domain;

[Table("Connections")]
public class RedmineConnectionEntity : UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices.IConnectionEntity, ITenantAware, IConnectorProjectAware
{
    [Column("Id")]
    public Guid Id { get; set; }

    [Column("ServerUrl")]
    public string ServerUrl { get; set; }

    [Column("UserName")]
    public string Username { get; set; }

    [Column("Password")]
    public string Password { get; set; }

    [Column("ProjectIdentifier")]
    public string? ProjectIdentifier { get; set; }

    [Column("ProjectId")]
    public int ProjectId { get; set; }

    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }

    [Column("Token")]
    public string? Token { get; set; }

    /// <summary>
    /// Stored as text, and the connection handler builds the matching command values as JSON
    /// strings of tracker objects.
    /// </summary>
    [Column("DefectType")]
    public string? DefectType { get; set; }

    [Column("RequirementType")]
    public string? RequirementType { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("PollingInterval")]
    public int PollingInterval { get; set; }

    /// <summary>
    /// Nullable, so a connection can exist with no recorded polling time.
    /// </summary>
    [Column("LastRequirementsPolling")]
    public DateTime? LastRequirementsPolling { get; set; }
}
