/*
 * Maps one row of the SearchIndex table for a tenant. The row holds a rebuild's start time, its
 * optional finish time, the DoneBy user id, the correlation id and the RebuildStrategy.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Search.Abstractions.Enums;

namespace UiPath.TestManagementHub.Search.Domain;

[Table("SearchIndex")]
public class SearchIndexEntity : BaseGuidEntity, ITenantAware
{
    [Column("StartedAt")]
    public DateTime StartedAt { get; set; }
    [Column("FinishedAt")]
    public DateTime? FinishedAt { get; set; }
    [Column("DoneBy")]
    public Guid DoneBy { get; set; }
    [Column("CorrelationId")]
    public Guid CorrelationId { get; set; }
    [Column("Strategy")]
    public RebuildStrategy Strategy { get; set; }
    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
