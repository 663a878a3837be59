/*
 * Links a Redmine item, identified by its integer RedmineId, to a Tm requirement Guid within one
 * connection, stored in the Requirements table and scoped by tenant and Tm project.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Redmine.Connector.Domain;

[Table("Requirements")]
public class RedmineRequirementEntity : BaseGuidEntity, ITenantAware
{
    [Column("ConnectionId")]
    public Guid ConnectionId { get; set; }

    [Column("RedmineId")]
    public int RedmineId { get; set; }

    [Column("TmRequirementId")]
    public Guid TmRequirementId { get; set; }

    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
