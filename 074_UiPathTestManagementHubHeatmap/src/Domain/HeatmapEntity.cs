/*
 * Maps one row of the Heatmap table. The row records the project, tenant and connection a heatmap
 * belongs to, its data source with any attachment id, its date range type, its start and end
 * periods as text, and creation and update audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Heatmap.Domain;

[Table("Heatmap")]
public class HeatmapEntity : BaseGuidEntity, ICreationTracking, IModificationTracking, ITenantAware, IProjectAware
{
    [Column("ConnectionId")]
    public Guid ConnectionId { get; set; }
        
    [Column("ProjectId")]
    public Guid ProjectId { get; set; }
        
    [Column("TenantId")]
    public Guid TenantId { get; set; }
        
    [Column("DataSource")]
    public DataSourceType DataSource { get; set; }
        
    [Column("AttachmentId")]
    public Guid AttachmentId { get; set; }
        
    [Column("RangeType")]
    public DateRangeType RangeType { get; set; }
        
    [Column("Created")]
    public DateTime Created { get; set; }
        
    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }
        
    [Column("Updated")]
    public DateTime Updated { get; set; }
        
    [Column("UpdatedBy")]
    public Guid? UpdatedBy { get; set; }
        
    /// <summary>
    /// The start and end periods are stored as text rather than DateTime, so no date format is
    /// enforced at this level.
    /// </summary>
    [Column("StartPeriod")]
    public string StartPeriod { get; set; }
        
    [Column("EndPeriod")]
    public string EndPeriod { get; set; }
}
