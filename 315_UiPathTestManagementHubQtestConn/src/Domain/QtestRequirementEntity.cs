/*
 * Maps a row of the Requirements table that pairs a qTest requirement's integer id with a Test
 * Manager requirement Guid within one connection, tenant and project.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Qtest.Connector.Domain;

[Table("Requirements")]
public class QtestRequirementEntity: BaseGuidEntity, ITenantAware
{
    [Column("ConnectionId")]
    public Guid ConnectionId { get; set; }

    [Column("QtestId")]
    public int QtestId { get; set; }

    [Column("TmRequirementId")]
    public Guid TmRequirementId { get; set; }
    
    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
    
    /// <summary>
    /// Nullable, so a requirement can be stored without a qTest URL.
    /// </summary>
    [Column("QtestRequirementUrl")]
    public string? QtestRequirementUrl { get; set; }
}
